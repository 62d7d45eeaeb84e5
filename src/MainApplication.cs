/*
 * Android application entry point that hands MAUI app construction to MauiProgram.CreateMauiApp
 * when the platform requests it.
 */
using Android.App;
using Android.Runtime;

namespace Beldetro;

[Application]
public class MainApplication : MauiApplication
{
	public MainApplication(IntPtr handle, JniHandleOwnership ownership)
		: base(handle, ownership)
	{
	}

	protected override Microsoft.Maui.Hosting.MauiApp CreateMauiApp() => MauiProgram.CreateMauiApp();
}
