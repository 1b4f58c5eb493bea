using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace GALRALIX.X3E.TFileEditor
{
    partial class ShieldView
    {
        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
			this.mainSplitter.Panel1.SuspendLayout();
			this.mainSplitter.SuspendLayout();
			this.SuspendLayout();
			// 
			// propView
			// 
			this.propView.Anchor = ( (System.Windows.Forms.AnchorStyles)(( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom )
									| System.Windows.Forms.AnchorStyles.Left )
									| System.Windows.Forms.AnchorStyles.Right )));
			this.propView.Dock = System.Windows.Forms.DockStyle.None;
			this.propView.Size = new System.Drawing.Size( 526, 198 );
			// 
			// LaserView
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.Name = "LaserView";
			this.mainSplitter.Panel1.ResumeLayout(false);
			this.mainSplitter.ResumeLayout(false);
			this.ResumeLayout(false);

        }
        #endregion
    }
}
