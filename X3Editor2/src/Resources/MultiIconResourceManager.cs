/*
 * Builds MultiIcon objects from a ResourceManager and caches them by name. LoadIcon looks up one
 * image per requested size under the name followed by the size, so name "open" with sizes {16, 32}
 * reads "open16" and "open32" and skips missing ones. It throws if none are found. Later calls
 * with the same name return the cached icon whatever sizes they pass.
 */
using System;
using System.Collections.Generic;
using GALRALIX.Drawing;
using System.Resources;
using System.Drawing;

namespace GALRALIX.Resources
{
    public class MultiIconResourceManager
    {
        private ResourceManager manager;
        private Dictionary<string, MultiIcon> iconMap = new Dictionary<string, MultiIcon>();
        
        public MultiIconResourceManager(ResourceManager manager)
        {
            this.manager = manager;
        }

        public MultiIcon LoadIcon(string name, int[] sizes)
        {
            MultiIcon cached;
            iconMap.TryGetValue(name, out cached);
            if (cached != null)
                return cached;

            MultiIcon icon = new MultiIcon();
            
            foreach (int size in sizes)
            {
                Image image = (Image)manager.GetObject(name + size.ToString());
                if (image != null)
                {
                    icon.Add(image);
                }
            }

            if (icon.ImageCount == 0)
            {
                throw new ApplicationException(string.Format(
                    "No image resource '{0}' found.", name));
            }

            iconMap.Add(name, icon);
            return icon;
        }
    }
}
