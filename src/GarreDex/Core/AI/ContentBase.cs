/*
 * Models the kinds of content a chat message can carry: plain text, binary data, generated 3D
 * models, tool calls and tool-call results. Each subclass constructor sets the Type tag, so code
 * holding a ContentBase can switch on Type and cast to the matching class. The base also carries
 * creator, license and free-form extra fields for every kind, defaulting to empty strings and an
 * empty dictionary.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace GarreDex.Core.AI
{
    public enum MessageContentType
    {
        Text,
        Binary,
        Model3d,
        ToolCall,
        ToolCallResult
    }
    
    public abstract class ContentBase
    {
        /// <summary>
        /// Set by each subclass constructor, but the setter is public, so it only matches the
        /// runtime class as long as nobody reassigns it.
        /// </summary>
        public MessageContentType Type { get; set; }
        public string CreatorName { get; set; } = "";
        public string CreatorUrl { get; set; } = "";
        public string License { get; set; } = "";
        public Dictionary<string, object> AdditionalFields { get; set; } = new Dictionary<string, object>();
    }

    public class TextContent : ContentBase
    {
        public string Content { get; set; }
        public TextContent(string content)
        {
            Type = MessageContentType.Text;
            Content = content;
        }
    }
    public enum BinaryStorageType
    {
        Url,
        ByteArray
    }
    public class BinaryContent : ContentBase
    {
        public BinaryStorageType StorageType { get; set; }
        public string MimeType { get; set; }
        public byte[] Content { get; set; }
        public string Description { get; set; } = "";
        /// <summary>
        /// Stays Guid.Empty until a caller links the content to an asset.
        /// </summary>
        public Guid AssetId { get; set; } = Guid.Empty; 
        
        public BinaryContent(BinaryStorageType storageType, string mimeType, byte[] content)
        {
            Type = MessageContentType.Binary;
            StorageType = storageType;
            MimeType = mimeType;
            Content = content;
        }
        
        /// <summary>
        /// Takes Base64 text and decodes it into bytes; Convert.FromBase64String throws
        /// FormatException on text that is not valid Base64 and ArgumentNullException on null.
        /// </summary>
        public BinaryContent(BinaryStorageType storageType, string mimeType, string content)
        {
            Type = MessageContentType.Binary;
            StorageType = storageType;
            MimeType = mimeType;
            Content = Convert.FromBase64String(content);
        }

        /// <summary>
        /// Reverses the string constructor, so bytes built from Base64 text come back as the same
        /// text.
        /// </summary>
        public string GetAsBase64String()
        {
            return Convert.ToBase64String(Content);
        }
    }
    
    public class Model3DContent : ContentBase
    {
        public string Id { get; set; }
        public string Promt { get; set; }
        public byte[] Thumbnail { get; set; }
        public byte[] Model { get; set; }
        public Guid AssetId { get; set; } = Guid.Empty;
        
        /// <summary>
        /// The prompt argument is stored in the Promt property; both byte arrays are kept by
        /// reference, not copied.
        /// </summary>
        public Model3DContent(string id, string prompt, byte[] thumbnail, byte[] model)
        {
            Type = MessageContentType.Model3d;
            Id = id;
            Promt = prompt;
            Thumbnail = thumbnail;
            Model = model;
        }
    }

    public class ToolCallContent : ContentBase
    {
        public string ToolCallId { get; set; }
        public string ToolCallName { get; set; }
        public Dictionary<string, object> ToolCallArguments { get; set; }
        
        /// <summary>
        /// The argument dictionary is stored by reference, so later changes to it by the caller
        /// show up here.
        /// </summary>
        public ToolCallContent(string toolCallId, string toolCallName, Dictionary<string, object> toolCallArguments)
        {
            Type = MessageContentType.ToolCall;
            ToolCallId = toolCallId;
            ToolCallName = toolCallName;
            ToolCallArguments = toolCallArguments;
        }
    }
    
    public class ToolCallResultContent : ContentBase
    {
        public string ToolCallResultId { get; set; }
        public string ToolCallId { get; set; }
        public string ToolCallName { get; set; }
        public string ToolCallResult { get; set; }
        
        public ToolCallResultContent(string toolCallResultId, string toolCallId, string toolCallName, string toolCallResult)
        {
            Type = MessageContentType.ToolCallResult;
            ToolCallResultId = toolCallResultId;
            ToolCallId = toolCallId;
            ToolCallName = toolCallName;
            ToolCallResult = toolCallResult;
        }
        
        /// <summary>
        /// Formats two lines; for example, name "search" and result "3 hits" give "Tool Use:
        /// search", a newline, then "Tool Result: 3 hits".
        /// </summary>
        public string GetAsText()
        {
            return $"Tool Use: {ToolCallName}\nTool Result: {ToolCallResult}";
        }
    }
}
