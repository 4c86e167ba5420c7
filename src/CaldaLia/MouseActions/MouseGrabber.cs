using GarreDex.Core;
using CaldaLia.HopperCore;

namespace CaldaLia.MouseActions
{
    /// <summary>
    /// Holds the mouse for looking and moving around; in the viewer the whole screen is the
    /// location view.
    /// </summary>
    public class MouseGrabber : HopperManagerMonoBehaviour<MouseGrabber>, IMouseHandler
    {
        public bool CanMove { get; private set; } = true;

        public bool IsInLocationViewWorkSpace => true;
        public bool IsInLocationView => true;

        private void Awake()
        {
            RegisterManager();
        }

        public void RestoreCanMove()
        {
            CanMove = true;
        }
    }
}
