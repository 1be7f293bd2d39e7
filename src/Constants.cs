/*
 * Gathers the app's fixed values in one static class. These cover file-dialog filters for SFB,
 * scene names, key names, user-facing message texts, render and thumbnail sizes, time units and
 * service request settings. Most members are const, so the compiler copies their values into each
 * place that uses them. The filter arrays are static readonly instead, so only the array reference
 * is fixed and their elements can still be replaced at run time.
 */
using SFB;
using UnityEngine;

namespace TelneMex
{
    public static class Constants
    {
        public const string APPLICATION_PACKAGE_EXTENSION = "vsl";

        /// <summary>
        /// Extensions are listed without a leading dot. The same array instance is passed into
        /// AudioFileTypeFilter, so changing an element here also changes that filter.
        /// </summary>
        public static readonly string[] SupportedExtentions = { "mp3", "wav", "ogg", "m4a" };

        public static readonly ExtensionFilter[] AudioFileTypeFilter = {
            new ExtensionFilter("Audio Files (.mp3, .wav, .ogg, .m4a)", SupportedExtentions)
        };

        /// <summary>
        /// Label and pattern are both built from APPLICATION_PACKAGE_EXTENSION, so they stay in
        /// step: "vsl" gives the pattern vsl and a label ending in (.vsl).
        /// </summary>
        public static readonly ExtensionFilter[] FastVideoSalesFileTypeFilter = {
            new ExtensionFilter("WelviNor Pack (." + APPLICATION_PACKAGE_EXTENSION + ")", new string[] { APPLICATION_PACKAGE_EXTENSION})
        };

        public static readonly ExtensionFilter[] MediaLibraryFileTypeFilter = {
            new ExtensionFilter("Image Files (.png, .jpg, .jpeg)", new string[]{"png","jpg","jpeg"} )
        };

        /// <summary>
        /// A single filter entry holds every video extension, so the dialog offers them as one
        /// choice rather than one per format.
        /// </summary>
        public static readonly ExtensionFilter[] VideoFileTypeFilter = {
            new ExtensionFilter("Video Files ", new string[] { "3g2", "3gp", "3gp2", "3gpp", "amv", "asf", "avi", "bik", "bin", "divx", "drc", "dv", "f4v", "flv", "gvi", "dxf", "iso", "m1v", "m2v", "m2t", "m2ts", "m4v", "mkv", "mov", "mp2", "mp2v", "mp4", "mp4v", "mp3","mpeg1", "mpeg2", "mpeg4", "mpg", "mpv2", "mts", "mtf", "mxf", "mxg", "nsv", "nuv", "ogg", "ogm", "ogv", "ogx", "ps", "rec", "rm", "rmvb", "rpl", "thp", "tod", "ts", "tts", "txd", "vob", "vro", "webm", "wm", "wmv", "wtv", "xesc" })
        };

        public static readonly ExtensionFilter[] VideoFileMP4 = {
            new ExtensionFilter("Video Files .mp4", new string[] { "mp4"} )
        };

        public const string DASHBOARD_SCENE = "Dashboard";
        public const string WORKINGREGION_SCENE = "WorkingRegion";

        /// <summary>
        /// A single char, so it can be passed straight to string.Split or IndexOf without building
        /// a string.
        /// </summary>
        public const char SPLIT_MARK = '¶';

        public const string MEDIA_LIBRARY_LAST_LOADED_IMAGE_PATH = "MediaLibraryLastLoadedImagePath";

        public const string PATH_OF_LAST_LOADED_AUDIO = "PathOfLastLoadedAudio";

        public const string IMPORT_AUDIO_TITLE = "Select an audio";
        public const string ADD_AUDIO_PANEL_INCORRECT_FILEPATH = "Incorrect file path";
        public const string ADD_AUDIO_PANEL_ONLY_OGG = "Only ogg files can be imported";
        public const string ADD_AUDIO_PANEL_NOT_AUDIO_FILE = "The selected file is not audio";

        public const string MEDIA_LIBRARY_ADD_IMAGE_DIALOG_TITLE = "Select image";
        public const string MEDIA_LIBRARY_SAVE_AS_DIALOG_TITLE = "Save image as…";

        public const string OPEN_FOLDER_TITLE = "Open folder";

        /// <summary>
        /// Internal, so only code in this assembly can use it, unlike the public members around it.
        /// </summary>
        internal const string UNKNOWN_TEMPLATE = "Unknown template was selected";

        public const string TITLE_DELETE_SLIDE_CELL = "Attention!!!";
        public const string MESSAGE_DELETE_SLIDE_CELL = "Are you sure you want to delete the selected slide cell?";
        public const string INFORMATION = "Information";
        public const string OK = "OK";
        public const string YES_BUTTON = "YES";
        public const string NO_BUTTON = "NO";
        public const string CANCEL_BUTTON = "Cancel";
        public const string CLOSE_BUTTON = "Close";

        public const string OOPS = "Oops! Something wrong.";

        public const string MSG_MAX_SMALLER_THEN_MIN = "Max value smaller than minimum value";
        public const string ATTENTION = "Attention";
        public const string MSG_FOLDER_NOT_EXIST = "Folder does not exist";
        public const string MSG_VIDEO_EXISTS = "Video file already exsists. Do you want to replace it?";
        public const string OVERWRITE = "Overwrite";
        public const string MSG_NO_SELECTED_FOLDERS = "There are no selected folders";
        public const string MSG_EMPTY_FILENAME = "Field with filename cannot be empty";
        public const string MSG_VIDEO_NOT_EXIST = "Video does not exist.";
        public const string SUCCESS = "Success";
        public const string MSG_UPLOAD_VIDEO_SUCCESS = "Upload success. Do you want to open video?";
        public const string OPEN = "Open";
        public const string DISMISS = "Dismiss";
        public const string YOUTUBE_AUTH = "Youtube authorization";
        public const string SAVE_CHANGES = "You have unsaved changes! Do you want save it.";
        public const string MSG_NOT_WANT_LOGIN = "Press «dismiss» if you do not want to login";
        public const string MSG_VIDEO_NOT_CREATED = "Something wrong! Video is not created";
        public const string MSG_INVALID_CHARACTER_IN_FILE_NAME = "invalid characters in a filename";
        /// <summary>
        /// Joining two literals still gives a compile-time constant. The {0} slot is a
        /// composite-format placeholder that string.Format fills with the minimal length.
        /// </summary>
        public const string MSG_TIME_LESS_THEN_MINIMAL_PRESENTATION_DURATION = "Sorry, the length of the presentation can't be less than the length of your audio files or start time of last slide. " +
                                                                              "The minimal acceptable length is {0}";
        /// <summary>
        /// The \n puts the two sentences on separate lines.
        /// </summary>
        public const string MSG_SPLITTING_KINETIC_TEXT_ALERT = "Some sentences are too long to put on an individual phrases.\n" +
                                                            "If you proceed, we will automatically break them up.";

        public const string DEFAULT_PRESENTATION_NAME = "My Project";

        public const string PATH_TO_ANIMATION_SETTINGS_ASSET = "AssetFiles/AnimationSettings";

        public const float HOT_KEY_TIME_DELAY = 0.2f;

        public const string UNKNOWN_ELEMENT_TYPE = "An attempt was made to use a slide element with an unknown type";
        
        public const string WORKING_REGION_TEXT_TYPE_PASTE = "TextTypePaste";

        public const string WORKING_REGION_TEXT_TYPE_SCRATCH = "TextTypeScratch";

        //Render resolution
        public const float RENDER_CANVAS_WIDTH = 1280f;
        public const float RENDER_CANVAS_HEIGHT = 720f;
        /// <summary>
        /// The int pair repeats the float sizes for APIs that need whole pixels. Keep both pairs
        /// equal; 1280 by 720 is a 16:9 frame (1280 / 720 ≈ 1.78).
        /// </summary>
        public const int ROUNDED_RENDER_CANVAS_WIDTH = 1280;
        public const int ROUNDED_RENDER_CANVAS_HEIGHT = 720;

        //Tooltip
        public const string SPLIT_TEXT_HINT_WIN =
            "Use Ctrl+Enter or the button at the bottom to add slide marks to the text. Text will be \nautomatically split into a new slide  at such mark.";
        
        public const string LICENSE_SCHEME_ID = "56";
        public const string DEACTIVATION_TITLE = "Deactivate license";
        public const string DEACTIVATION_MESSAGE = "Do you want to deactivate?";
        public const string API_KEY_INCORRECT = "ApiKey is incorrect";
        public const string SEARCH_FIELD_EMPTY = "Search field can't be empty";
        public const string SEARCH_TOO_LONG = "Search string can't contain more than 100 symbols";
        public const string EMPTY_FIELDS_ALL = "All fields must be filled";
        /// <summary>
        /// A single ellipsis character, not three dots, so it counts as one char in a string's
        /// Length.
        /// </summary>
        public const string ELLIPSIS = "…";

        /// <summary>
        /// The three progress labels are numbered 1/3 to 3/3: audio first, then the frame sequence,
        /// then the video.
        /// </summary>
        public const string MSG_CREATE_AUDIO = "1/3. Preparing audio track…";
        public const string MSG_SEQUENCE_IS_CREATE = "2/3. Preparing sequence of frames…";
        public const string MSG_CREATE_VIDEO = "3/3. Creating video…";

        public const float   MINIMAL_SLIDE_DURATION                        = 0.5f;//seconds
        /// <summary>
        /// The minimal presentation is a whole 1 second, while a slide may be 0.5 seconds, so the
        /// shortest presentation fits two minimal slides.
        /// </summary>
        public const int     MINIMAL_PRESENTATION_DURATION                 = 1;//seconds
        public const string  VIDELLO_APIKEY_PROPERTY_NAME                  = "VDLL_KEY";
        public const string  VIDELLO_FILE_HOSTING_URL                      = "https://file.io";
        public const string  VIDELLO_SECRET_KEY                            = "YOUR_VIDELLO_SECRET_KEY";
        public const string  VIDELLO_PROJECTS_LIST_REQUEST_URL             = "https://api.vidello.com/v1/integrations/projects";
        public const string  VIDELLO_VIDEO_EXPORT_REQUEST_URL              = "https://api.vidello.com/v1/integrations/import-video";
        public const string  VIDELLO_CLICK_HERE_URL_LINK                   = "https://jvtrk.com/a/AFFILIATE_ID";
        /// <summary>
        /// 401 is the standard HTTP status code for Unauthorized.
        /// </summary>
        public const int     VIDELLO_AUTHORIZATION_FAILED_ERROR_CODE       = 401;
        public const string  VIDELLO_API_KEY_IS_EMPTY                      = "Api Key can't be empty";
        public const string  VIDELLO_PROJECT_LIST_EMPTY_MSG                = "Project list is empty";
        public const string  VIDELLO_INSTERT_VIDEO_NAME_MSG                = "Please insert video name";
        public const string  VIDELLO_PROJECT_NOT_SELECTED_MSG              = "Project did not selected";
        public const string  VIDELLO_UPLOAD_ERROR_MSG                      = "Upload failed";

        /// <summary>
        /// 256 by 144 keeps the render frame's 16:9 ratio at one fifth of 1280 by 720.
        /// </summary>
        public const int     THUMBNAIL_WIDTH = 256;
        public const int     THUMBNAIL_HEIGHT = 144;
        public const string  KEY_FOR_TEMPLATE_CLUB = "TemplateClubEnabled";
        public const string  MICROPHONE_KEY_NAME = "microphoneName";
        /// <summary>
        /// D2 pads each integer argument to two digits, so 1, 5 and 9 format as 01h:05m:09s. The D
        /// specifier only accepts integer types; a float argument makes string.Format throw
        /// FormatException.
        /// </summary>
        public const string  AUDIO_TIME_FORMAT = "{0:D2}h:{1:D2}m:{2:D2}s";
        public const int     WAINT_BEFORE_RECOVER = 1000;
        public const string  THUMBNAIL_KEY = "thumb";

        public const string TRANSITION_NAME_WITHOUT_ANIMATION = "None";

        public const float DEFAULT_PRESENTATION_LENGTH = 120;
        public const int DEFAULT_FONT_SIZE = 82;
        /// <summary>
        /// Enum types may be const; FontStyle and TextAnchor are UnityEngine enums.
        /// </summary>
        public const FontStyle DEFAULT_FONT_STYLE = FontStyle.Normal;
        public const TextAnchor DEFAULT_TEXT_ALIGMENT = TextAnchor.UpperCenter;

        public const int SECONDS_PER_MINUTE = 60;
        /// <summary>
        /// 3600 is 60 × SECONDS_PER_MINUTE. For example, 3725 seconds splits into 1 hour (3725 /
        /// 3600), then 2 minutes and 5 seconds (125 / 60, remainder 5), ready for
        /// AUDIO_TIME_FORMAT.
        /// </summary>
        public const int SECONDS_PER_HOUR = 3600;
        /// <summary>
        /// At 25 frames per second, frames fall every 0.04 s, so MINIMAL_SLIDE_DURATION of 0.5 s
        /// spans 12.5 frame intervals.
        /// </summary>
        public const float VIDEO_FPS = 25;

        public const string FAILED_IMPORT_VIDEO = "Failed to import file as video";
        public const string MICROPHONE_NOT_SELECTED = "There is no available microphone. Please plug in a microphone.";
        /// <summary>
        /// The {0} slot is filled with string.Format before display.
        /// </summary>
        public const string MICROPHONE_IS_DISABLED = "The microphone {0} is unavailable, please choose a microphone from the list.";

        public const string PIXABAY_NOT_AVAILABLE_AGENCY = "You can't use Pixabay without Agency product on account";

        public const string VERSION_OF_PRESENTATION_WARNING = "You are trying to open a presentation made by a newer version of the application. Please update the application to the latest version.";
    }
}
