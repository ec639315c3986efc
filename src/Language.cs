/*
 * Serializable pair of a language code, used to match the saved language, and the name shown in
 * the language picker.
 */
namespace Privatro.Brivinia
{
    [System.Serializable]
    public struct Language
    {
        public string code;
        public string name;

        public Language(string code, string name)
        {
            this.code = code;
            this.name = name;
        }
    }
}
