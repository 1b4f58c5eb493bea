/*
 * Special record type: the shared TObject fields plus a model scene.
 */
namespace GALRALIX.X3E.TObjects
{
    public class TSpecial : TObject
    {
        public string modelScene;
        
        public TSpecial(int version) : base(version) {}
    }
}
