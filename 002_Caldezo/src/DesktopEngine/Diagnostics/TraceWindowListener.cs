/*
 * Passes each text write from the trace system to the form given at construction, which marshals
 * the call to its thread and shows it. All other TraceListener behavior is inherited.
 */
using System.Windows.Forms;
using System.Diagnostics;

namespace Caldezo.DesktopEngine.Diagnostics {
	public class TraceWindowListener : TraceListener {
		public TraceWindowForm TraceForm;
		
		public TraceWindowListener(TraceWindowForm traceForm) {
			TraceForm = traceForm;
		}

		public override void Write(string message) {
			TraceForm.Write(message);
		}

		public override void WriteLine(string message) {
			TraceForm.WriteLine(message);
		}
	}
}
