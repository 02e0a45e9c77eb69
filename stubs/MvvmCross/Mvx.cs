// Stand-in for MvvmCross 3 (Cirrious.*): the IoC container, the application class and the activity
// base, with only the members that the app calls.
using System;
using System.Collections.Generic;

namespace Cirrious.CrossCore
{
    public static class Mvx
    {
        private static readonly Dictionary<Type, object> Singletons = new Dictionary<Type, object>();

        public static void RegisterSingleton<TInterface>(TInterface instance) where TInterface : class
        {
            lock (Singletons)
                Singletons[typeof(TInterface)] = instance;
        }

        public static bool CanResolve<T>() where T : class
        {
            lock (Singletons)
                return Singletons.ContainsKey(typeof(T));
        }

        public static T Resolve<T>() where T : class
        {
            lock (Singletons)
            {
                object instance;
                if (Singletons.TryGetValue(typeof(T), out instance))
                    return (T)instance;
            }
            throw new InvalidOperationException("Failed to resolve type " + typeof(T).FullName);
        }
    }
}

namespace Cirrious.CrossCore.IoC
{
    public class MvxPropertyInjector { }
}

namespace Cirrious.MvvmCross.ViewModels
{
    public abstract class MvxApplication
    {
        public virtual void Initialize() { }
    }
}

namespace Cirrious.MvvmCross.Droid.Views
{
    /// <summary>
    /// Empty here, unlike MvvmCross, whose MvxActivity also creates and binds a view model.
    /// </summary>
    public class MvxActivity : Android.App.Activity { }
}
