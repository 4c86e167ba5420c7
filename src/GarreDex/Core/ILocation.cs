/*
 * Contract for a location: its name and its project, location and logic paths.
 */
namespace GarreDex.Core {
    public interface ILocation {
        string Name { get; }
        string ProjectPath { get; }
        string LocationPath { get; }
        string LogicPath { get; }
    }
}
