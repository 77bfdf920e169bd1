/*
 * Drives the uninstall-reason survey dialog: a fixed list of eight reasons the user can tick, plus
 * optional contact text in Mails. Two commands set the bool Result that HandyControl's dialog
 * awaits, then close the dialog through CloseAction. UninstallPageVm.ShowConfigMsgToastAsync shows
 * this dialog and continues uninstalling only on a true Result. InfomatModel is one reason row,
 * whose IsSelect flag GetSelectMsg reads.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using HandyControl.Tools.Extension;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Data;

namespace Uninstall.ViewModels
{
    public class UninstallInfomatVM : ViewModelBase, IDialogResultable<bool>
    {
        /// <summary>
        /// ToastViewData is a view over this same collection, so sorting or filtering through it
        /// never changes this list.
        /// </summary>
        public ObservableCollection<InfomatModel> itemData { get; set; } = new ObservableCollection<InfomatModel>();//泛型集合绑定，类似一个临时表
        private ICollectionView toastViewData;
        private string mails;
        private InfomatModel seleItem;
        private List<InfomatModel> selectItemList;

        public bool Result { get; set; }
        public Action CloseAction { get; set; }
        public RelayCommand SendReportInstallCMD { get; set; }
        public RelayCommand SendReportCMD { get; set; }

        public ICollectionView ToastViewData
        {
            get
            {
                // GetDefaultView returns the one shared default view for a collection, so this
                // caches the same view that any other binding to itemData gets.
                if (toastViewData == null)
                {
                    //CollectionViewSource是VIEW相关，用来给UI呈现十分合适
                    toastViewData = CollectionViewSource.GetDefaultView(itemData);//得到的只是itemData的视图
                }
                return toastViewData;
            }
        }

        public string Mails { get => mails; set => mails = value; }
        public InfomatModel SeleItem
        {
            get => seleItem;
            set
            {
                seleItem = value;
                RaisePropertyChanged("SeleItem");
            }
        }
        public List<InfomatModel> SelectItemList
        {
            get => selectItemList; set
            {
                selectItemList = value;
            }
        }



        public UninstallInfomatVM()
        {
            GetListBoxSource();
            // Neither command is given a canExecute predicate, so both can always run.
            SendReportCMD = new RelayCommand(SendReportCMDAction, false);
            SendReportInstallCMD = new RelayCommand(SendReportInstallCMDAction, false);

        }

        private void SendReportCMDAction()
        {
            // This is the cancel path: Result is false, and CloseAction must already be set or
            // this throws.
            Result = false;
            CloseAction();
        }

        /// <summary>
        /// Joins the names of ticked rows with '#' in list order; ticking IDs 1 and 3 gives
        /// 不想开通会员#会员太贵, and nothing ticked gives an empty string.
        /// </summary>
        private string GetSelectMsg()
        {
            string sendstr = "";
            foreach (var reason in itemData)
            {
                //将被选中的数据进行过滤
                if (reason.IsSelect)
                {
                    if (!string.IsNullOrEmpty(sendstr))
                    {
                        sendstr = sendstr + "#" + reason.Name;
                    }
                    else
                    {
                        sendstr = reason.Name;
                    }

                }
            }
            return sendstr;
        }

        private void SendReportInstallCMDAction()
        {
            var sendstr = GetSelectMsg();

            // With nothing ticked and Mails set, the text starts with '#'.
            if (!string.IsNullOrEmpty(Mails))
            {
                sendstr = sendstr + "#" + Mails;
            }
            // This is the confirm path: a true Result tells the awaiting caller to go on
            // uninstalling.
            Result = true;
            CloseAction();
        }
        //集合数据
        public void GetListBoxSource()
        {
            // GetListBoxSource never clears itemData, so calling it again would append duplicate
            // reasons.
            itemData.Add(new InfomatModel() { Name = "使用的少，不需要继续使用", ID = 0 });
            itemData.Add(new InfomatModel() { Name = "不想开通会员", ID = 1 });
            itemData.Add(new InfomatModel() { Name = "使用时，崩溃卡顿", ID = 2 });
            itemData.Add(new InfomatModel() { Name = "会员太贵", ID = 3 });
            itemData.Add(new InfomatModel() { Name = "无法注册登录", ID = 4 });
            itemData.Add(new InfomatModel() { Name = "功能少，找不到想要的功能", ID = 5 });
            itemData.Add(new InfomatModel() { Name = "其他", ID = 6 });
            itemData.Add(new InfomatModel() { Name = "清理功能不好用", ID = 7 });
        }

    }

    public class InfomatModel
    {
        public string Name { get; set; }
        public int ID { get; set; }
        public bool IsSelect { get; set; }
    }


}
