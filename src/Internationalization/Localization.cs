namespace TelneMex.Internationalization
{
    /// <summary>
    /// There are no translation tables: a text is returned as it is, formatted only when arguments are given.
    /// </summary>
    public static class Localization
    {
        public static string Localize(string text, params object[] args)
        {
            return args == null || args.Length == 0 ? text : string.Format(text, args);
        }
    }
}
