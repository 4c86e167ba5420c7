/*
 * Plugin contract taking one text prompt for image generation, returning nothing.
 */
namespace GarreDex.Core.Plugins
{
    public interface IAiImageGenerator
    {
        public void SubmitToImageGenerator(string prompt);
    }
}
