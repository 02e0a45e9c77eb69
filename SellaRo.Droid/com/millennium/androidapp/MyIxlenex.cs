/*
 * Android application class that starts Xamarin Insights with a shared API key when the app
 * process starts.
 */
using System;
using Xamarin;
using Android.App;
using Android.Runtime;
using SellaRo.Core;
namespace com.millennium.androidapp
{
	[Application]
	public class MyIxlenex : Application
	{

		/// <summary>
		/// Xamarin.Android needs this constructor to wrap the application object that Java creates.
		/// </summary>
		public MyIxlenex (IntPtr ptr, JniHandleOwnership transfer)
			: base (ptr, transfer)
		{

		}

		public override void OnCreate ()
		{
			base.OnCreate ();
			Insights.Initialize(Constants.XamarinInsightsApiKey, BaseContext);
		}
	}
}
