using System;
using System.Windows.Forms;
using System.Xml.XPath;
using GALRALIX.X2GameControl;
using GALRALIX.X3.UIControl;
using GALRALIX.X2Core.Components;

namespace GALRALIX.X3E
{
    class X3ECompoenent:ComponentInfo
    {
        public X3ECompoenent()
        {
            pluginID="X3Editor";
            m_isExternal=true;
            pluginWebUrl="x3e2.plugins.example";
            updateUrls.Add("modhost.example/install/x3e2/updates/X3Editor.xml");
            updateUrls.Add("plugins.example/install/x3e2/updates/X3Editor.xml");

        }
        public override Type GetUnderlyingType()
        {
            return this.GetType();
        }
    }

    public interface IX3GameStringProvider
    {
        GALRALIX.X2Core.StringResources stringResources
        {
            get;
        }
    }


}
