/*
 * Data holder for one text-to-speech voice: its id, name, gender, and language code and name.
 */
namespace TelneMex.TextToSpeech.AWSClasses
{
    public class Voice
    {
        public string Gender { get; set; }

        public string Id { get; set; }

        public string LanguageCode { get; set; }

        public string LanguageName { get; set; }

        public string Name { get; set; }
    }
}
