using System.Collections.Generic;

namespace BasicInterfaces
{
    /// <summary>
    /// A text table: the languages with their texts and the language to start with.
    /// </summary>
    public interface IBIUserTextConfiguration
    {
        string DefaultLanguage { get; }
        List<IBIUserTextConfigurationLanguage> Languages { get; }
    }

    /// <summary>
    /// One language of a text table.
    /// </summary>
    public interface IBIUserTextConfigurationLanguage
    {
        string Name { get; }
        List<IBIUserTextConfigurationText> Texts { get; }
    }

    /// <summary>
    /// One text; Key is the member name of a text ID enum.
    /// </summary>
    public interface IBIUserTextConfigurationText
    {
        string Key { get; }
        string Text { get; }
    }

    /// <summary>
    /// Text IDs shared by all applications. The values lie above every application ID, so the
    /// user text manager can merge both; 100004, 100005 and 100007 stay free for the help menu.
    /// </summary>
    public enum GlobalTextID
    {
        BTC_OK = 100010,
        BTC_Cancel = 100011,
        OK = 100012,
        Cancel = 100013,
        Error = 100014,
        ERROR = 100015,
        GLOBAL_ERROR = 100016,
        USERERROR = 100017,
        MESSAGEWITHCAPTION = 100018,
        INFO = 100019
    }
}
