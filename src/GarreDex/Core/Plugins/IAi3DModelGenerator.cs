/*
 * Plugin contract taking one text prompt for 3D model generation.
 */
namespace GarreDex.Core.Plugins
{
    public interface IAi3DModelGenerator
    {
        public void SubmitTo3DModelGenerator(string promt);
    }
}
