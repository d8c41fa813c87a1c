/*
 * Gtk system host that stores form data, app name and user agent in Initialise, and exposes the
 * base Run as RunBase.
 */
using System.Collections.Concurrent;
using System.Collections.Specialized;
using System.Runtime.Versioning;

using Velbebex.Common.Dal;
using Velbebex.UsageStats;

namespace Velbebex {
	public class WebAppHost : GtkSystemAPI, IRunnable, IAppLauncher {
		public void Initialise(NameValueCollection formData, string appName, string userAgent) {
			FormData = formData;
			AppName = appName;
			UserAgent = userAgent;
		}

		public void RunBase() {
			base.Run();
		}
	}
}
