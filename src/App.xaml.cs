/*
 * Sets up the WPF app so that missing assemblies are loaded from embedded resources, and so that,
 * when no debugger is attached, unhandled UI-thread exceptions are written to a log file in TEMP
 * before the app shuts down.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Threading;

namespace ZenraTix
{
	public partial class App : Application
	{
		protected override void OnStartup(StartupEventArgs e)
		{
			DispatcherUnhandledException += App_DispatcherUnhandledException;

			base.OnStartup(e);

			AppDomain.CurrentDomain.AssemblyResolve += (object sender, ResolveEventArgs args) =>
			{
				var assembly = Assembly.GetEntryAssembly();
				// With entry namespace ZenraTix and a request for "Foo, Version=…", the resource
				// name is "ZenraTix.Dll.Foo.dll".
				var resourceName = string.Format("{0}.Dll.{1}.dll", assembly.EntryPoint.DeclaringType.Namespace, new AssemblyName(args.Name).Name);

				try
				{
					using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName))
					{
						// Returning null lets the runtime report the assembly as unresolved.
						if (stream == null)
							return null;

						var block = new byte[stream.Length];
						stream.Read(block, 0, block.Length);
						return Assembly.Load(block);
					}
				}
				catch (Exception ex)
				{
					throw new FileLoadException("Cannot find embedded resource - " + resourceName, ex);
				}
			};
		}

		private void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
		{
			if (!Debugger.IsAttached)
			{
				// With a debugger attached, the exception stays unhandled so the debugger can
				// break on it.
				e.Handled = true;
				string strMessage = e.Exception.Message + "\r\n" + "StackTrace:\r\n" + e.Exception.StackTrace + "\r\nInnerException:\r\n" + e.Exception.InnerException;

				string dir = System.Environment.GetEnvironmentVariable("TEMP");

				if (!dir.EndsWith("\\"))
				{
					dir += "\\";
				}
				// CreateText overwrites the file, so it holds only the latest error.
				StreamWriter sw = File.CreateText(dir + "peak_shift_error_log.txt");

				try
				{
					string message = string.Format("{0:G}:\r\n {1}.", System.DateTime.Now, strMessage);
					sw.WriteLine(message);
				}
				finally
				{
					sw.Close();
					// Shutdown runs even if writing the log fails.
					this.Shutdown();
				}
			}
		}
	}
}
