/*
 * Specialises JsonDataService for plain text, returning the loaded text unchanged and loading from
 * resources by default.
 */
using Core;

namespace Core
{
    public class TextDataService : JsonDataService<string>
    {
        public TextDataService(string fileName) : base(fileName, true) { }
        public TextDataService(string fileName, bool loadFromResources) : base(fileName, loadFromResources) { }

        protected override string OnTextAssetLoaded(string txt)
        {
            return txt;
        }
    }
}
