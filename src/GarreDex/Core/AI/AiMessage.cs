/*
 * Models a chat message as a role plus an ordered list of content parts such as text, tool calls,
 * tool results and binary data. The factory methods give each message a new GUID string id and
 * equal local CreatedAt and UpdatedAt times. The empty factories leave Content empty, and callers
 * then append parts through the Add methods, which all end in Content.Add. The file and download
 * helpers turn bytes into Base64 and pass them through AddBase64Data. The query methods filter
 * Content by part type, and GetAsText flattens it into one string.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;

namespace GarreDex.Core.AI
{
    
    /// <summary>
    /// Custom is paired with a name stored under "custom_role_name" in AdditionalInformation.
    /// </summary>
    public enum AiRoles : byte
    {
        /// <summary>
        /// Values count up from zero in order, so System is 0 and is the default role.
        /// </summary>
        System,
        User,
        Assistant,
        Tool,
        Custom
    }
    
    /// <summary>
    /// One chat entry made of an ordered list of content parts.
    /// </summary>
    public class AiMessage
    {
        /// <summary>
        /// Stays null unless it is set; every factory fills it with a new GUID string.
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// Starts as an empty list so the Add methods work on any new instance; setting it to null
        /// makes the query and Add methods throw.
        /// </summary>
        public List<ContentBase> Content { get; set; } = new List<ContentBase>();
        /// <summary>
        /// Used in this file only by SetAdditionalField and SetAdditionalFields; it is kept apart
        /// from AdditionalInformation.
        /// </summary>
        public Dictionary<string, object> AdditionalFields { get; set; } = new Dictionary<string, object>();
        /// <summary>
        /// In this file only SetCustomRole writes here, under the key "custom_role_name".
        /// </summary>
        public Dictionary<string, object> AdditionalInformation { get; set; } = new Dictionary<string, object>();
        /// <summary>
        /// A message built without a factory has System here, since that member is value 0.
        /// </summary>
        public AiRoles Role { get; set; }
        public DateTime CreatedAt { get; set; }
        /// <summary>
        /// No method in this class changes this after creation, including the Add methods.
        /// </summary>
        public DateTime UpdatedAt { get; set; }
        
        public static AiMessage CreateSystemMessage(string message)
        {
            // Local time; CreatedAt and UpdatedAt start equal.
            var date = DateTime.Now;
            return new AiMessage
            {
                Id = Guid.NewGuid().ToString(),
                Role = AiRoles.System,
                Content = new List<ContentBase> { new TextContent(message) },
                CreatedAt = date,
                UpdatedAt = date
            };
        }

        /// <summary>
        /// Same steps as CreateSystemMessage, with only the role changed.
        /// </summary>
        public static AiMessage CreateUserMessage(string message)
        {
            var date = DateTime.Now;
            return new AiMessage
            {
                Id = Guid.NewGuid().ToString(),
                Role = AiRoles.User,
                Content = new List<ContentBase> { new TextContent(message) },
                CreatedAt = date,
                UpdatedAt = date
            };
        }

        public static AiMessage CreateAssistantMessage(string message)
        {
            var date = DateTime.Now;
            return new AiMessage
            {
                Id = Guid.NewGuid().ToString(),
                Role = AiRoles.Assistant,
                Content = new List<ContentBase> { new TextContent(message) },
                CreatedAt = date,
                UpdatedAt = date
            };
        }

        
        /// <summary>
        /// Empty factories leave Content as an empty list for parts added later.
        /// </summary>
        public static AiMessage CreateEmptySystemMessage()
        {
            var date = DateTime.Now;
            return new AiMessage
            {
                Id = Guid.NewGuid().ToString(),
                Role = AiRoles.System,
                CreatedAt = date,
                UpdatedAt = date
            };
        }
        
        public static AiMessage CreateEmptyUserMessage()
        {
            var date = DateTime.Now;
            return new AiMessage() 
            { 
                Id = Guid.NewGuid().ToString(), 
                Role = AiRoles.User,
                CreatedAt = date,
                UpdatedAt = date 
            };
        }
        
        public static AiMessage CreateEmptyAssistantMessage()
        {
            var date = DateTime.Now;
            return new AiMessage() 
            { 
                Id = Guid.NewGuid().ToString(), 
                Role = AiRoles.Assistant,
                CreatedAt = date,
                UpdatedAt = date 
            };
        }
        
        /// <summary>
        /// Each dictionary needs "role" and "content" keys; a missing key throws
        /// KeyNotFoundException and an unknown role throws ArgumentException.
        /// </summary>
        public static List<AiMessage> FromDictionaries(IEnumerable<Dictionary<string, string>> messages)
        {
            var aiMessages = new List<AiMessage>();
            // An empty sequence gives an empty list, and a throw part-way through loses the
            // messages already built.
            foreach (var message in messages)
            {
                // The time is read once per message, so timestamps can differ slightly across the
                // list.
                var date = DateTime.Now;
                var aiMessage = new AiMessage
                {
                    Id = Guid.NewGuid().ToString(),
                    Role = Enum.Parse<AiRoles>(message["role"], true),
                    Content = new List<ContentBase> { new TextContent(message["content"]) },
                    CreatedAt = date,
                    UpdatedAt = date
                };
                aiMessages.Add(aiMessage);
            }

            return aiMessages;
        }

        public bool ContainsToolCall()
        {
            // Tests each part's Type property, while GetToolCalls filters by runtime class through
            // OfType.
            return Content.Any(c => c.Type == MessageContentType.ToolCall);
        }
        
        public bool ContainsToolCallResults()
        {
            return Content.Any(c => c.Type == MessageContentType.ToolCallResult);
        }
        
        public List<ToolCallContent> GetToolCalls()
        {
            // Returns a new list, so adding to it or removing from it leaves Content unchanged.
            return Content.OfType<ToolCallContent>().ToList();
        }
        
        public List<ToolCallResultContent> GetToolCallResults()
        {
            return Content.OfType<ToolCallResultContent>().ToList();
        }

        /// <summary>
        /// Tool calls are skipped and Model3DContent adds nothing; parts are joined with newlines.
        /// </summary>
        public string GetAsText()
        {
            var text = new List<string>();
            foreach (var content in Content)
            {
                // A part that matches no case adds nothing to the result.
                switch (content)
                {
                    case TextContent textContent:
                        text.Add(textContent.Content);
                        break;
                    case ToolCallContent toolCallContent:
                        // Inside the switch, continue moves on to the next part of the foreach.
                        continue;
                    case ToolCallResultContent toolCallResultContent:
                        text.Add(toolCallResultContent.GetAsText());
                        break;
                    case BinaryContent binaryContent:
                        text.Add($"Binary Content\nMime type: {binaryContent.MimeType}");
                        break;
                }
            }
            
            // For example, Text "Hi", a tool call and a binary part of type image/png give
            // "Hi\nBinary Content\nMime type: image/png".
            return string.Join("\n", text);
        }

        public void SetCustomRole(string customRoleName)
        {
            Role = AiRoles.Custom;
            // The indexer overwrites any earlier name instead of throwing on a repeated call.
            AdditionalInformation["custom_role_name"] = customRoleName;
        }
        
        /// <summary>
        /// Replaces the dictionary; a null argument makes SetAdditionalField throw.
        /// </summary>
        public void SetAdditionalFields(Dictionary<string, object> additionalFields)
        {
            AdditionalFields = additionalFields;
        }
        
        public void SetAdditionalField(string field, object value)
        {
            // An existing key is overwritten, not rejected.
            AdditionalFields[field] = value;
        }
        
        public void AddText(string content)
        {
            Content.Add(new TextContent(content));
        }
        
        public void AddTextFileData(string file, string contentPrefix = "", string contentSuffix = "")
        {
            // Throws if the file is missing or unreadable.
            var content = File.ReadAllText(file);
            // For example, prefix "<f>", file text "abc" and suffix "</f>" add one text part
            // "<f>abc</f>".
            AddText(contentPrefix + content + contentSuffix);
        }
        
        public void AddImageFileData(string file, string imageFormat)
        {
            // imageFormat is appended as given, so "png" gives "image/png" and ".png" would give
            // "image/.png".
            AddBinaryFileData(file, "image/" + imageFormat);
        }
        
        public void AddBinaryFileData(string file, string mimeType)
        {
            // Bytes are Base64-encoded only to be decoded again by BinaryContent.
            var content = Convert.ToBase64String(File.ReadAllBytes(file));
            AddBase64Data(content, mimeType);
        }
        
        public void AddImageUrl(string url, string imageFormat)
        {
            // The url text itself is stored as the content's bytes.
            Content.Add(new BinaryContent(BinaryStorageType.Url, "image/" + imageFormat, System.Text.Encoding.UTF8.GetBytes(url)));
        } 
        
        /// <summary>
        /// Blocks the calling thread until the download finishes; HTTP error statuses are not
        /// checked.
        /// </summary>
        public void DownloadAndAddImageData(string url, string imageFormat)
        {
            // The using block disposes the client after each call, so every download builds a new
            // HttpClient.
            using (var httpClient = new HttpClient())
            {
                var content = Convert.ToBase64String(httpClient.GetAsync(url).Result.Content.ReadAsByteArrayAsync().Result);
                // The downloaded bytes are stored the same way as AddBinaryFileData stores file
                // bytes.
                AddBase64Data(content, "image/" + imageFormat);
            }
        }
        
        public void AddBase64Data(string base64String, string mimeType)
        {
            // Uses the string overload of BinaryContent with ByteArray storage, unlike
            // AddImageUrl, which uses Url storage.
            Content.Add(new BinaryContent(BinaryStorageType.ByteArray, mimeType, base64String));
        }
        
        public void AddByteArrayData(byte[] data, string mimeType)
        {
            // Passes the raw bytes to the byte-array overload of BinaryContent and skips the
            // Base64 string step that the file helpers take.
            Content.Add(new BinaryContent(BinaryStorageType.ByteArray, mimeType, data));
        }
        
    }
}
