public interface IUISignalConnector
{
}
