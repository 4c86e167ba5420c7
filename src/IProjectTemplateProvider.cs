/*
 * Contract for creating the process that gets a project template's path.
 */
using GarreDex.Core.Processes;

public interface IProjectTemplateProvider
{
    GetProjectTemplatePathProcess CreateGetProjectTemplatePathProcess();
}
