// Stand-in for the IBM Watson SDK for Unity: the types the code names (they carry no members the code
// uses) and the Connection namespace it imports.
namespace IBM.Watson.DeveloperCloud.Connection
{
    internal static class NamespaceMarker { }
}

namespace IBM.Watson.DeveloperCloud.Logging
{
    public class LogRecord { }
}

namespace IBM.Watson.DeveloperCloud.Services.SpeechToText.v1
{
    public class SpeechRecognitionEvent { }
}
