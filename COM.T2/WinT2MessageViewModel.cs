/*
 * Holds one shared list of T2 messages for a view and adds to it on the dispatcher given to
 * GetInstance. AddModel quietly drops messages until an instance exists and a dispatcher has been
 * supplied; DestroyInstance clears the instance but keeps the last dispatcher.
 */
using COM.Model.TradeModel;
using HSUCF.WPF.Core;
using System.Collections.ObjectModel;
using System.Windows.Threading;

namespace COM.T2
{
    public class WinT2MessageViewModel : ViewModelBase
    {
        private WinT2MessageViewModel()
        {
            LstT2Msg = new ObservableCollection<WinT2MessageModel>();
        }


        private static Dispatcher currentDispather = null;
        private static WinT2MessageViewModel vm = null;
        public static WinT2MessageViewModel GetInstance(Dispatcher dispather)
        {
            if (vm == null)
            {
                vm = new WinT2MessageViewModel();
            }
            if (dispather != null)
            {
                currentDispather = dispather;
            }
            return vm;
        }

        public static void DestroyInstance()
        {
            vm = null;
        }


        public ObservableCollection<WinT2MessageModel> LstT2Msg { get { return GetValue(() => LstT2Msg); } set { SetValue(() => LstT2Msg, value); } }

        public void AddModel(WinT2MessageModel model)
        {
            if (vm != null && currentDispather != null)
            {
                // BeginInvoke queues the add and returns at once, so the message appears in
                // LstT2Msg only after the dispatcher runs it.
                currentDispather.BeginInvoke(DispatcherPriority.Normal, new System.Action(() => LstT2Msg.Add(model)));
            }
        }

        public static bool CanAddModel()
        {
            return vm != null;
        }
    }
}
