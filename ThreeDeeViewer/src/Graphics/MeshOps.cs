using SlimDX;

namespace GALRALIX.X3E.ThreeDeeViewer.Graphics
{
	static class MeshOps
	{
		public static Vector3 Size(BoundingBox box)
		{
			return box.Maximum - box.Minimum;
		}

		public static Vector3 Center(BoundingBox box)
		{
			return (box.Minimum + box.Maximum) * 0.5f;
		}

		// The axis-aligned box around the 8 transformed corners.
		public static BoundingBox Transform(BoundingBox box, Matrix m)
		{
			BoundingBox result = new BoundingBox();
			// Bits 0, 1 and 2 of i pick the minimum or maximum on X, Y and Z.
			for (int i = 0; i < 8; i++)
			{
				Vector3 corner = Vector3.TransformCoordinate(new Vector3(
					(i & 1) == 0 ? box.Minimum.X : box.Maximum.X,
					(i & 2) == 0 ? box.Minimum.Y : box.Maximum.Y,
					(i & 4) == 0 ? box.Minimum.Z : box.Maximum.Z), m);
				// The first corner seeds both bounds; starting from the default box would pull the
				// origin into the result.
				result.Minimum = (i == 0 ? corner : Vector3.Minimize(result.Minimum, corner));
				result.Maximum = (i == 0 ? corner : Vector3.Maximize(result.Maximum, corner));
			}
			return result;
		}

		// The direction is not normalized, so distances along the ray stay those of the original ray.
		public static Ray Transform(Ray ray, Matrix m)
		{
			// The position is transformed as a point, with translation; the direction as a vector,
			// without it.
			return new Ray(Vector3.TransformCoordinate(ray.Position, m), Vector3.TransformNormal(ray.Direction, m));
		}
	}
}
