/*
 * Keeps a set of images of one icon, at most one per pixel size, and returns a copy at a requested
 * size. ToImage asks the nested list's Find for the stored image that best suits the size under a
 * RescaleType rule. It then either clones that image or draws it into a new Bitmap of the
 * requested size. Add replaces and disposes any stored image of equal size, and Dispose disposes
 * and removes every image, after which ToImage returns null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace GALRALIX.Drawing
{
    /// <summary>
    /// Icon that may contain multiple variants for different resolutions and color capabilities.
    /// </summary>
    public class MultiIcon : IEnumerable<Image>, IDisposable
    {
        /// <summary>
        /// Owns every added image; an image is disposed here when Add replaces it or when Dispose
        /// runs.
        /// </summary>
        ImgList images = new ImgList();

        class ImgList : List<Image>
        {
            /// <summary>
            /// Picks the best candidate under the rule, then rejects it if it breaks that rule.
            /// With 16x16, 32x32 and 48x48 and a request of 24x24, none and upscale pick 16x16 and
            /// downscale picks 32x32. Auto ties 16x16 and 32x32 at 16 and takes the later one
            /// because of &lt;=.
            /// </summary>
            public Image Find(Size size, RescaleType type)
            {
                if (this.Count == 0) return null;

                // Starts from the first image, so under none a request smaller than every image
                // returns this first image, and ToImage hands it back unscaled.
                Image im = this[0];
                Size? dim = null;
                bool better;

                foreach (Image i in this)
                {
                    better = false;
                    Size d = i.Size - size;

                    switch (type)
                    {
                        case RescaleType.none:
                        case RescaleType.upscale:

                            // Only images no larger on both axes qualify; the sum closest to zero
                            // from below, that is the largest such image, wins.
                            if (d.Width <= 0 && d.Height <= 0)
                            {
                                if (!dim.HasValue) better = true;
                                else better = (d.Width + d.Height) >= (dim.Value.Width + dim.Value.Height);
                            }
                            break;

                        case RescaleType.downscale:

                            // Only images no smaller on both axes qualify; the smallest excess
                            // wins, and the earlier image keeps a tie.
                            if (d.Width >= 0 && d.Height >= 0)
                            {
                                if (!dim.HasValue) better = true;
                                else better = (d.Width + d.Height) < (dim.Value.Width + dim.Value.Height);
                            }
                            break;

                        default :

                            if (!dim.HasValue) better = true;
                            else better = Math.Abs(d.Width) + Math.Abs(d.Height) <= Math.Abs(dim.Value.Width) + Math.Abs(dim.Value.Height);
                            break;
                    }

                    if (better)
                    {
                        dim = d;
                        im = i;
                    }
                }

                Size s = im.Size;

                // The fallback first image may break the rule, so it is checked again and null is
                // returned in its place.
                switch (type)
                {
                    case RescaleType.downscale :

                        if (s.Width < size.Width || s.Height < size.Height)
                            im = null;   //  According to settings, image should not be 
                                        //  scaled if it has less dimensions than icon.

                        break;

                    case RescaleType.upscale :

                        if (s.Width > size.Width || s.Height > size.Height)
                            im = null;   //  According to settings, image should not be 
                                        //  scaled if it has more dimensions than icon.

                        break;
                }

                return im;
            }
        }

        public enum RescaleType : int
        {
            none = 0,
            auto = 1,
            upscale = 2,
            downscale = 3
        };


        public IEnumerable<Size> Sizes
        {
            get { foreach (Image i in images) yield return i.Size; }
        }

        public int ImageCount { get { return images.Count; } }


        public MultiIcon()
        {
        }

        public MultiIcon(params Image[] images)
        {
            foreach (Image im in images)
                Add(im);
        }


        public Image ToImage(Size size)
        {
            return ToImage(size, RescaleType.auto);
        }

        public Image ToImage(Size size, RescaleType rescale)
        {
            Image img = images.Find(size, rescale);
            if (img == null) return null;

            Image ret;
            // Under none a mismatched image is never rescaled and comes back at its own size.
            if (img.Size != size && rescale != RescaleType.none)
            {
                ret = new Bitmap(img, size.Width, size.Height);
            }
            else
            {
                // Both branches give the caller a new image, separate from the stored ones, for
                // the caller to dispose.
                ret = (Image)img.Clone();
            }
            return ret;
        }

        public void Add(Image img)
        {
            Size size = img.Size;

            int i = images.FindIndex(delegate(Image itr) { return itr.Size == size; });
            // Also disposes an image passed earlier in the same constructor call if a later one
            // has the same size.
            if (i >= 0) { images[i].Dispose(); images.RemoveAt(i); }

            images.Add(img);
        }



        #region IEnumerable<Image> Members

        /// <summary>
        /// Yields the stored images themselves, so disposing one also changes what this icon holds.
        /// </summary>
        public IEnumerator<Image> GetEnumerator()
        {
            return images.GetEnumerator();
        }

        #endregion

        #region IDisposable Members


        public void Dispose()
        {
            images.ForEach(delegate(Image i)
            {
                i.Dispose();
            });
            images.Clear();
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion
    }
}
