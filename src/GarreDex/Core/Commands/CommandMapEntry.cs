/*
 * Immutable description of how a command type is presented and triggered. It holds localization
 * keys for the command's name and description, a main key with up to two optional modifier keys,
 * and an optional voice command. Values are stored exactly as passed, and the optional ones stay
 * null when omitted.
 */
using System;


namespace GarreDex.Core.Commands
{
    public class CommandMapEntry
    {
        public Type CommandType => m_CommandType;
        public string NameLocalizationKey => m_NameLocalizationKey;
        public string DescriptionLocalizationKey => m_DescriptionLocalizationKey;
        public string MainKey => m_MainKey;

        public string Modifier1 => m_Modifier1;
        public string Modifier2 => m_Modifier2;
        public string VoiceCommand => m_VoiceCommand;

        private Type   m_CommandType;
        
        private string m_NameLocalizationKey;
        private string m_DescriptionLocalizationKey;

        private string m_MainKey;
        private string m_Modifier1;
        private string m_Modifier2;
        private string m_VoiceCommand;

        /// <summary>
        /// No argument is checked, so commandType or mainKey may be null.
        /// </summary>
        public CommandMapEntry(Type commandType, string nameLocationKey, string descriptionLocalizationKey,
            string mainKey, string modifier1 = null, string modifier2 = null, string voiceCommand = null)
        {
            m_CommandType               = commandType;
            m_NameLocalizationKey       = nameLocationKey;
            m_DescriptionLocalizationKey = descriptionLocalizationKey;

            m_MainKey      = mainKey;
            m_Modifier1    = modifier1;
            m_Modifier2    = modifier2;
            m_VoiceCommand = voiceCommand;


        }
    }
}
