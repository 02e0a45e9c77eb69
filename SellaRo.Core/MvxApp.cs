/*
 * MvvmCross application class whose Initialize method registers nothing.
 */
using Cirrious.CrossCore;
using Cirrious.CrossCore.IoC;
using Cirrious.MvvmCross.ViewModels;


namespace SellaRo.Core
{
    public class MvxApp
        : MvxApplication
    {
        public override void Initialize()
        {
        }
    }
}
