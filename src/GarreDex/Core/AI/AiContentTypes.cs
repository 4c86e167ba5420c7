/*
 * Byte-sized tags for the kinds of content an AI message carries.
 */
namespace GarreDex.Core.AI
{
    public enum AiContentTypes : byte
    {
        Text = 0,
        Code = 1,
        Refusal = 2,
        Image = 3,
        Audio = 4,
        Speech = 5
    }
}
