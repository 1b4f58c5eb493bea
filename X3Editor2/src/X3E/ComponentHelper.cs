/*
 * Registers the editor as an external plugin component by filling inherited ComponentInfo fields
 * with its ID, product name, assembly version and two update feed locations, and declares an
 * interface exposing game string resources.
 */
using System;
using System.Windows.Forms;
using System.Xml.XPath;

namespace GALRALIX.X3E
{
    class X3EComponent:ComponentInfo
    {
        public X3EComponent()
        {
            pluginID="X3Editor";
            pluginName=Application.ProductName;
            pluginVersion=GetType().Assembly.GetName().Version;
            m_isExternal=true;
            pluginWebUrl="x3e2.plugins.example";
            updateUrls.Add("modhost.example/install/x3e2/updates/X3Editor.xml");
            updateUrls.Add("plugins.example/install/x3e2/updates/X3Editor.xml");

        }
        public override Type GetUnderlyingType()
        {
            // Returns the runtime type, so a subclass reports itself rather than this class.
            return this.GetType();
        }
    }

    public interface IX3GameStringProvider
    {
        GALRALIX.X2Core.StringResources.Resources stringResources
        {
            get;
        }
    }


}
