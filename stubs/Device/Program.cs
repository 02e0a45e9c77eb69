// The device program, a stand-in for the Android device: it starts the app as Android would (the
// [Application] class, then the MainLauncher activity) and reads what the user, the page and the
// device do from standard input, one action a line (README.md lists them). Options:
//   --data=DIR  the app's data folder (default: sellaro-device in the temp folder)
//   --no-push   a device without the push service
//   --restore   the system restores MainActivity in a new process, without the app's setup
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android;
using Android.App;
using Android.Net;
using Gcm.Client;

public static class Program
{
    public static void Main(string[] args)
    {
        var data = args.FirstOrDefault(a => a.StartsWith("--data="));
        if (data != null)
            Device.DataPath = data.Substring("--data=".Length);
        Device.HasPushService = !args.Contains("--no-push");
        var types = typeof(SellaRo.Droid.MainActivity).Assembly.GetTypes();
        var launcher = args.Contains("--restore")
            ? typeof(SellaRo.Droid.MainActivity)
            : types.First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
        var inputEnded = false;
        var reader = new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                var action = line;
                Device.WaitUntilIdle();
                Device.Post(() => Do(action));
            }
            inputEnded = true;
            Device.Post(() => { });
        }) { IsBackground = true };
        // The user acts once the app is up.
        Device.Post(reader.Start);
        Device.Run(types.First(t => t.IsDefined(typeof(ApplicationAttribute))), launcher, () => inputEnded);
    }

    private static void Do(string line)
    {
        var words = line.Trim().Split(new[] { ' ' }, 2);
        var rest = words.Length > 1 ? words[1].Trim() : "";
        switch (words[0])
        {
            case "page":
                // page NAME [JSON]: the page calls the app as its scripts do.
                var call = rest.Split(new[] { ' ' }, 2);
                var json = "{\"name\":\"" + call[0] + "\",\"event\":" + (call.Length > 1 ? call[1] : "{}") + "}";
                Device.Navigate("app://App/fireEvent?" + call[0] + "?data=" + System.Uri.EscapeDataString(json));
                break;
            case "bridge":
                // bridge OBJECT METHOD [ARG...]: the page's script calls OBJECT.METHOD(ARG, ...).
                var parts = rest.Split(' ');
                Device.CallFromPage(parts[0], parts[1], parts.Skip(2).ToArray());
                break;
            case "back": Device.Back(); break;
            case "leave": Device.Leave(); break;
            case "return": Device.Return(); break;
            case "turn": Device.Turn(); break;
            case "press": Device.Press(rest); break;
            case "keyboard": Device.SetKeyboard(rest == "show"); break;
            case "network":
                Device.SetNetwork(rest == "wifi" ? ConnectivityType.Wifi : rest == "mobile" ? ConnectivityType.Mobile : (ConnectivityType?)null);
                break;
            case "push": GcmClient.Push(rest); break;
            case "tap": Device.Tap(); break;
            case "": break;
            default: Device.Show("unknown action: " + line); break;
        }
    }
}
