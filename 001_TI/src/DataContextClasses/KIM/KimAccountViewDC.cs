/*
 * View-model classes for the KIM mail part of the client. MailViewAccount builds its
 * MailViewFolder objects in its constructor and at once makes each one fetch its mails through the
 * proxy client, so folder contents load synchronously while the account is built. KimViewDC holds
 * the selected account, folder, message list and message, plus a ProgressStatus for the view.
 * DCKimAccount rolls DTO edits and password changes up into one KimAccountChanged flag.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Security;
using Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM;
using Lanmeria.TIProxyService.Lib.DB.KIM.Model;
using Lanmeria.TIProxyService.Lib.ENUM;
using Serilog;

namespace TI.DataContextClasses.KIM

{
    /// <summary>
    /// Holds the editable account list. The collection handler turns any change in Accounts into a
    /// PropertyChanged for Accounts itself, so bindings on the property, and not only on the
    /// collection, refresh when accounts are added or removed.
    /// </summary>
    internal class KimAccountViewDC : INotifyPropertyChanged
    {
        public ObservableCollection<DCKimAccount> Accounts { get; private set; }
        public KimAccountViewDC()
        {
            Accounts = new ObservableCollection<DCKimAccount>();
            Accounts.CollectionChanged += Accounts_CollectionChanged;
        }
        private void Accounts_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Accounts)));
        }
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Wraps one account DTO with three change flags. KimAccountDataChanged tracks edits to the
        /// DTO and KimAccountPasswordChanged tracks a new password. KimAccountChanged is set to
        /// true by either of the other two, but neither clears it.
        /// </summary>
        internal class DCKimAccount : INotifyPropertyChanged
        {
            public DCKimAccount(DTO_KimAccount kimAccount)
            {
                // KimAccount is set first. Assigning it only subscribes to the DTO, so the data
                // flag stays false until the DTO itself raises PropertyChanged.
                KimAccount = kimAccount;
                KimAccountPasswordChanged = false;
                // On a fresh instance the field is already null, so ReferenceEquals(null, null)
                // holds and this assignment does not mark the password as changed.
                KimAccountPassword = null;
            }

            private SecureString kimAccountPassword;

            DTO_KimAccount kimAccount;
            public DTO_KimAccount KimAccount
            {
                get => kimAccount;
                set
                {
                    kimAccount = value;
                    // The value must not be null, since the setter subscribes to its
                    // PropertyChanged event.
                    kimAccount.PropertyChanged += KimAccount_PropertyChanged;
                }
            }
            /// <summary>
            /// Any property change on the DTO, whatever its name, marks the account data as
            /// changed; the sender and event arguments are not checked.
            /// </summary>
            private void KimAccount_PropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                KimAccountDataChanged = true;
            }

            private bool kimAccountDataChanged;
            private bool kimAccountChanged;
            private bool kimAccountPasswordChanged;

            /// <summary>
            /// Setting true also sets KimAccountChanged. Setting false leaves KimAccountChanged as
            /// it was, so clearing the password flag does not clear the overall flag.
            /// </summary>
            public bool KimAccountPasswordChanged
            {
                get => kimAccountPasswordChanged;
                set
                {
                    kimAccountPasswordChanged = value;
                    if (value == true)
                    {
                        KimAccountChanged = true;
                    }
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(KimAccountPasswordChanged)));
                }
            }

            public bool KimAccountDataChanged
            {
                get => kimAccountDataChanged;
                set
                {
                    kimAccountDataChanged = value;
                    if (value == true)
                    {
                        KimAccountChanged = true;
                    }
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(KimAccountDataChanged)));
                }
            }
            /// <summary>
            /// Only a direct assignment resets this flag; the two detail flags can set it to true
            /// but never to false.
            /// </summary>
            public bool KimAccountChanged
            {
                get => kimAccountChanged;
                set
                {
                    kimAccountChanged = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(KimAccountChanged)));
                }
            }

            public SecureString KimAccountPassword
            {
                get => kimAccountPassword;
                set
                {
                    // Compares references, not contents. A new SecureString with the same
                    // characters still counts as a change, while assigning the stored instance
                    // again, or null when null is stored, does not.
                    if (!ReferenceEquals(value, kimAccountPassword))
                        KimAccountPasswordChanged = true;

                    // No PropertyChanged is raised for KimAccountPassword itself; bindings learn
                    // of a new password through KimAccountPasswordChanged.
                    kimAccountPassword = value;
                }
            }
            public event PropertyChangedEventHandler PropertyChanged;
        }
    }

    /// <summary>
    /// Bindable progress value, status text and error text. Each setter raises PropertyChanged on
    /// every assignment, even when the value is unchanged.
    /// </summary>
    internal class ProgressStatus : INotifyPropertyChanged
    {
        private int _progress;
        private string _statustext;
        private string _errortext;

        public int ProgressValue
        {
            get => _progress;
            set
            {
                _progress = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ProgressValue)));
            }
        }
        public string StatusText
        {
            get => _statustext;
            set
            {
                _statustext = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(StatusText)));
            }
        }

        public string ErrorText
        {
            get => _errortext;
            set
            {
                _errortext = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ErrorText)));
            }
        }



        public event PropertyChangedEventHandler PropertyChanged;
    }

    public class MailViewAccount
    {
        public DTO_KimAccountBase KimAccount { get; private set; }
        public ObservableCollection<MailViewFolder> MailViewFolders { get; private set; }
        public MailViewAccount(DTO_KimAccountBase kimacc)
        {
            // KimAccount has to be set before the folders are built, because UpdateFolders at the
            // end of this constructor makes each folder read KimAccount.AccountId.
            KimAccount = kimacc;

            //Init MailViewFolders
            MailViewFolders = new ObservableCollection<MailViewFolder>();
            MailViewFolders.Add(new MailViewFolder(this, "Inbox", "Posteingang", KimMailMessageStatus.INBOX));
            MailViewFolders.Add(new MailViewFolder(this, "Draft", "Entwürfe", KimMailMessageStatus.DRAFT));
            MailViewFolders.Add(new MailViewFolder(this, "Sent", "Gesendet", KimMailMessageStatus.SENT));
            MailViewFolders.Add(new MailViewFolder(this, "Pending", "Postausgang", KimMailMessageStatus.PENDING));
            MailViewFolders.Add(new MailViewFolder(this, "Deleted", "Gelöscht", KimMailMessageStatus.DELETED));

            //EAU Folders
            if (KimAccount.UseForEAU)
            {
                // The six EAU folders are added only for accounts with UseForEAU set. That gives
                // 11 folders instead of the 5 standard ones, and so 11 fetches at construction.
                MailViewFolders.Add(new MailViewFolder(this, "EAUInbox", "EAU Posteingang", KimMailMessageStatus.EAUINBOX));
                MailViewFolders.Add(new MailViewFolder(this, "EAUDraft", "EAU Entwürfe", KimMailMessageStatus.EAUDRAFT));
                MailViewFolders.Add(new MailViewFolder(this, "EAUSent", "EAU Gesendet", KimMailMessageStatus.EAUSENT));
                MailViewFolders.Add(new MailViewFolder(this, "EAUPending", "EAU Postausgang", KimMailMessageStatus.EAUPENDING));
                MailViewFolders.Add(new MailViewFolder(this, "EAUDeleted", "EAU Gelöscht", KimMailMessageStatus.EAUDELETED));
                MailViewFolders.Add(new MailViewFolder(this, "EAUProcessed", "EAU Verarbeitet", KimMailMessageStatus.EAUPROCESSED));
            }

            //StartUp folder updates
            UpdateFolders();

        }
        /// <summary>
        /// Calls FetchMails on each folder in collection order, one proxy request per folder, each
        /// finishing before the next starts. A failing folder logs its error without stopping the
        /// loop.
        /// </summary>
        public void UpdateFolders()
        {
            foreach (var v in MailViewFolders)
            {
                v.FetchMails();

            }
        }
    }

    /// <summary>
    /// Holds the LDAP search input and its results, both created in the constructor so bindings
    /// find non-null objects from the start. Only ErrorText raises PropertyChanged.
    /// </summary>
    internal class KimLDAPSucheData : INotifyPropertyChanged
    {
        public KimLDAPSucheData()
        {
            Search = new DTO_LDAPSearch();
            SearchResults = new ObservableCollection<DTO_LDAPSearch>();
        }

        private string errorText;

        public DTO_LDAPSearch Search { get; set; }
        public ObservableCollection<DTO_LDAPSearch> SearchResults { get; set; }
        public string ErrorText
        {
            get => errorText;
            set
            {
                errorText = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ErrorText)));
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
    }

    /// <summary>
    /// One mail folder of an account. It keeps its owning account so FetchMails can ask the proxy
    /// for that account's messages of MessageType.
    /// </summary>
    public class MailViewFolder : INotifyPropertyChanged
    {
        internal readonly MailViewAccount _account;
        public event PropertyChangedEventHandler PropertyChanged;
        public string FolderId { get; private set; }
        public string FolderTitle { get; private set; }
        /// <summary>
        /// Computed from MailMessages on each read. Bindings only see a new count when FetchMails
        /// raises PropertyChanged for it after refilling the list.
        /// </summary>
        public int MailCount
        {
            get { return MailMessages.Count; }
        }
        public KimMailMessageStatus MessageType { get; private set; }

        public ObservableCollection<DTO_KimMailMessage> MailMessages { get; set; }

        public MailViewFolder(MailViewAccount account, string folderId, string folderTitle, KimMailMessageStatus messageType)
        {
            MailMessages = new ObservableCollection<DTO_KimMailMessage>();
            _account = account;
            FolderId = folderId;
            FolderTitle = folderTitle;
            MessageType = messageType;
        }

        public void FetchMails()
        {
            try
            {
                var ret = ProxyClientFactory.Instance.CurrentClient.FetchMails(_account.KimAccount.AccountId, MessageType);
                // On any status other than SUCCESS, the existing messages are kept unchanged and
                // no event is raised.
                if (ret.StatusCode == KimStatusCode.SUCCESS)
                {
                    // Newest first by Date: mails from 3, 1 and 2 days ago are listed as 1, 2 and
                    // 3 days ago.
                    var messages = ret.MailMessage.OrderByDescending(x => x.Date);
                    // The list is cleared and refilled in place rather than replaced. Bindings on
                    // MailMessages keep the same collection and see the changes through its own
                    // events.
                    MailMessages.Clear();
                    foreach (var kmm in messages)
                    {
                        MailMessages.Add(kmm);
                    }

                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(MailCount)));
                }
            }
            catch (System.Exception ex)
            {
                // Exceptions from the proxy call are logged and swallowed, so callers such as
                // UpdateFolders carry on with the next folder.
                Log.Error(ex, "FetchMails()");
            }

        }
    }


    /// <summary>
    /// Selection state for the mail view: the chosen account, folder, message list and message. It
    /// also holds a ProgressStatus, created in the constructor so Status is not null at the first
    /// binding.
    /// </summary>
    internal class KimViewDC : INotifyPropertyChanged
    {
        public ObservableCollection<MailViewAccount> Accounts { get; private set; }
        public KimViewDC()
        {
            Accounts = new ObservableCollection<MailViewAccount>();
            Status = new ProgressStatus();
        }

        private ObservableCollection<DTO_KimMailMessage> currentMailView;
        private DTO_KimMailMessage currentMailMessage;
        private MailViewAccount currentAccount;
        private ProgressStatus status;

        public ObservableCollection<DTO_KimMailMessage> CurrentMailView
        {
            get => currentMailView;
            set
            {
                currentMailView = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CurrentMailView)));
            }
        }

        internal MailViewFolder CurrentMailViewFolder { get; set; }

        public DTO_KimMailMessage CurrentMailMessage
        {
            get => currentMailMessage;
            set
            {
                currentMailMessage = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CurrentMailMessage)));
            }
        }

        public MailViewAccount CurrentAccount
        {
            get => currentAccount;
            set
            {
                currentAccount = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CurrentAccount)));
            }
        }

        public ProgressStatus Status
        {
            get => status;
            set
            {
                status = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Status)));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
