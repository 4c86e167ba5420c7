/*
 * Provides an XML template with %KEY% placeholders and a helper that replaces one placeholder at a
 * time. The multiuser block is a separate template whose host and port placeholders can be filled
 * before it is inserted in place of %MULTIUSER_PROTOCOL% in the main template.
 */
using System;

namespace GarreDex.Core.Vrml
{
    public static class VrmlGenerator
    {
        public const string VRML_FILE_ENDING = ".vrml";


        public const string DOMAIN_KEY = "%DOMAIN%";
        public const string LOCATION_FILE_NAME = "%LOCATION_FILE_NAME%";
        public const string CREATOR_NAME = "%CREATOR_NAME%";
        public const string CREATOR_LEGAL_NOTICE_KEY = "%CREATOR_LEGAL_NOTICE%";
        public const string CREATOR_COPYRIGHT_KEY = "%CREATOR_COPYRIGHT%";

        public const string MULTIUSER_PROTOCOL = "%MULTIUSER_PROTOCOL%";
        public const string MULTIUSER_ADDRESS = "%MULTIUSER_ADDRESS%";
        public const string MULTIUSER_PORT = "%MULTIUSER_PORT%";

        public const string NAME = "%NAME%";
        public const string DESCRIPTION = "%DESCRIPTION%";

        /// <summary>
        /// %DOMAIN% occurs twice, once on its own and once before "/" and the location file name;
        /// one InsertData call fills both.
        /// </summary>
        public const string VRML_ORIGINAL =
@"<vrml version=""2.0"">
<rootDomain>%DOMAIN%</rootDomain>
<creatorInfo>
<name>%CREATOR_NAME%</name>
<legalNotice type=""Text"">%CREATOR_LEGAL_NOTICE%</legalNotice>
<copyright>%CREATOR_COPYRIGHT%</copyright>
</creatorInfo>
<protocol name=""GARREDEX_PROTOCOL"" version=""1"">
<locationPath>%DOMAIN%/%LOCATION_FILE_NAME%</locationPath>
</protocol>
 
    %MULTIUSER_PROTOCOL%
<protocol name=""META_INFO"" version=""1"" optional=""true"">
<name>%NAME%</name>
<description>%DESCRIPTION%</description>
</protocol>
</vrml>";

public const string VRML_MULTIUSER_PROTOCOL =
@"<protocol name=""HMUS"">
<host>%MULTIUSER_ADDRESS%</host>
<port>%MULTIUSER_PORT%</port>
</protocol>
 
";


        public static string InsertData(string original, string key, string value)
        {

            // For the domain only, one trailing slash or backslash is removed so that the
            // template's own "/" is not doubled: "root/" becomes "root", giving
            // "root/%LOCATION_FILE_NAME%".
            if (key == DOMAIN_KEY && string.IsNullOrEmpty(value) == false)
            {
                if (value.EndsWith('/') || value.EndsWith('\\'))
                {
                    value = value.Substring(0, value.Length - 1);
                }
            }

            // string.Replace replaces every occurrence of the key, and a null value removes the
            // placeholder.
            return original.Replace(key, value);
        }
    }
}
