namespace CALRALIO.Core
{
    /// <summary>
    /// Text lookup for the UI. The keys are the English texts themselves and the project ships no
    /// other language table, so a key reads as its own text and the language is never Russian.
    /// </summary>
    public class HelperLocalization
    {
        private static HelperLocalization instance;

        public static HelperLocalization GetInstance()
        {
            return instance ?? (instance = new HelperLocalization());
        }

        public string GetLocalizationTextValue(string key)
        {
            return key;
        }

        public bool IfLocalizationRu()
        {
            return false;
        }
    }
}
