/*
 * Subscribes two handlers to the SysIntParameters form: one fires as the form initializes, the
 * other when its DLWHMSettings page is activated.
 */
using Microsoft.Dynamics.Ax.Xpp;

namespace Dynamics.AX.Application.EventHandler
{
    public class EventHandlersInitializeClass
    {
        /// <summary>
        /// Handlers only receive events raised after this method runs.
        /// </summary>
        public static void InitMethod()
        {
            FormEventManager.Subscribe("SysIntParameters", FormEventType.Initializing, new FormEventHandler(DLWHMSysIntParametersFormEvents.SysIntParameters_OnInitializing));
            FormControlEventManager.Subscribe("SysIntParameters", "DLWHMSettings", FormControlEventType.PageActivated, new FormControlEventHandler(DLWHMSysIntParametersFormEvents.DLWHMSettings_OnPageActivated));
        }
    }
}
