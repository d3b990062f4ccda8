/*
 * Runs a multi-step WPF dialog that picks a new storage card for a device's gallery, then creates,
 * moves or deletes galleries on that device. The user picks a destination in listbox_SlotList, and
 * the panels inside gridContent are shown and hidden by child index as each question is answered.
 * Every long operation is sent through DFTM.Instance.SendMsg while the waiting panel is visible.
 * The public methods GetGallerySize, FinishedDeleted, FinishedMovingGallery,
 * FinishedDeleteDestinationCardGallery and CloswWindowinDispatcher move the flow on when a step
 * ends, reaching controls through Dispatcher.Invoke. The Is* flags are the shared state: they
 * route each of those calls to the next step, and they make closing ask before stopping a running
 * operation.
 */
using DigitalFrame.MessageDefine;
using DigitalFrame.TerminalManager;
using DigitalFrame.StructureDefine;
using System.Collections;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace EvtaTix
{
    /// <summary>
    /// SlotWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SlotWindow : Window
    {
        /// <summary>
        /// Raw name of the card the device uses now (deviceinfo.CardInuse). It is the source card
        /// in every move, size check and source-gallery delete below.
        /// </summary>
        private string _originalCardInfo;
        /// <summary>
        /// Destination card chosen on the first page. It is set only through SelectedCardInfo, so
        /// _selectedCardName stays in step with it.
        /// </summary>
        private DigitalFrame.StructureDefine.CardInfo _selectedCardInfo;
        /// <summary>
        /// Device whose DeviceID goes into every message this window sends.
        /// </summary>
        private DigitalFrame.StructureDefine.DeviceInfo _currentDeviceInfo;

        /// <summary>
        /// Routes the next GetGallerySize call. When true, the size reply belongs to the
        /// move-after-deleting-destination path (IsGetSourceGallery_SpaceCheck). When false, it
        /// goes to the plain move path (GetSourceSize).
        /// </summary>
        private bool IsGetSourceGallery = false;
        /// <summary>
        /// IsMoving, IsDelete and IsGalleryCheck each mark a device operation that has been sent
        /// and not yet cleared. OnClosing and CloswWindowinDispatcher test them to decide whether a
        /// stop message or an error is needed. IsCanceling is set once the user confirms
        /// cancelling.
        /// </summary>
        public bool IsMoving = false;
        public bool IsDelete = false;
        public bool IsGalleryCheck = false;
        public bool IsCanceling = false;

        /// <summary>
        /// True between sending MSG_START_MOVING_DEVICE_GALLERY and sending the matching stop.
        /// SlotWindow_Closing reads it so that a still-open start gets its stop when the window
        /// closes.
        /// </summary>
        private bool IsStartSyncatProvence = false;
        /// <summary>
        /// Set when the destination's own gallery is being deleted in the new-gallery path.
        /// FinishedDeleted then continues with NewGallery_FinishDeleteDestinationGallery.
        /// </summary>
        private bool IsDeleteFoundGallery = false;
        /// <summary>
        /// Set when the destination's gallery is deleted in order to make room for a move.
        /// FinishedDeleted then sends MSG_MOVE_CARD_GALLERY.
        /// </summary>
        private bool IsMoveAfterDelete = false;

        /// <summary>
        /// Setting the raw card name also caches its display form in _origianlCardName, so the
        /// dialog texts never call GetCardName themselves.
        /// </summary>
        private string OriginalCardInfo
        {
            set
            {
                _originalCardInfo = value;
                _origianlCardName = GetCardName(value);
            }
            get
            {
                return _originalCardInfo;
            }
        }

        /// <summary>
        /// The setter reads value.CardName, so assigning null throws. The setter keeps
        /// _selectedCardName matched to the chosen card.
        /// </summary>
        private DigitalFrame.StructureDefine.CardInfo SelectedCardInfo
        {
            set
            {
                _selectedCardInfo = value;
                _selectedCardName = GetCardName(value.CardName);
            }
            get
            {
                return _selectedCardInfo;
            }
        }

        /// <summary>
        /// Padded display names that are spliced between resource strings in the dialog texts. Both
        /// stay empty until the matching property setter runs.
        /// </summary>
        private string _origianlCardName = string.Empty;
        private string _selectedCardName = string.Empty;

        /// <summary>
        /// Tag must hold a devicesPage before the flow ends or the window closes, because several
        /// handlers cast Tag and use the result directly. The Loaded handler needs listbox_SlotList
        /// to be filled with ListBoxItems whose DataContext is a CardInfo.
        /// </summary>
        public SlotWindow(DigitalFrame.StructureDefine.DeviceInfo deviceinfo)
        {
            this.InitializeComponent();

            this.OriginalCardInfo = deviceinfo.CardInuse;
            this._currentDeviceInfo = deviceinfo;
            this.Loaded += SlotWindow_Loaded;
            this.Closing += SlotWindow_Closing;
        }

        /// <summary>
        /// Enables the Move option only when the card in use appears in the list. When it is not
        /// listed there is no source gallery to move, and the Create path then finishes at once in
        /// SelectDestination_OnNextButtonClick.
        /// </summary>
        private void SlotWindow_Loaded(object sender, RoutedEventArgs e)
        {
            for (int i = 0; i < listbox_SlotList.Items.Count; i++)
            {
               DigitalFrame.StructureDefine.CardInfo info= (listbox_SlotList.Items[i] as ListBoxItem).DataContext as CardInfo;
               if (info.CardName == _originalCardInfo)
               {
                   this.rb_SelectDestination_Move.IsEnabled = true;
                   break;
               }
            }
        }

        /// <summary>
        /// Lets the user drag the borderless window by its header.
        /// </summary>
        private void Header_PreviewMouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            this.DragMove();
        }

        /// <summary>
        /// Close still passes through OnClosing, so a running operation makes this ask for
        /// confirmation instead of closing.
        /// </summary>
        private void OnCancelButtonClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Maps a raw card name to the resource text used in sentences: "favor" gives the
        /// internal-memory text, "USB" gives the USB text, and any other value, including null,
        /// gives the slot text. A space is added on each side so the result can sit between two
        /// resource strings.
        /// </summary>
        private string GetCardName(string cardName)
        {
            if (cardName == "favor")
            {
                cardName = " " + EvtaTix.Properties.Resources.DevicePage_String_SyncDestination_InternalMemory + " ";
            }
            else if (cardName == "USB")
            {
                cardName = " " + EvtaTix.Properties.Resources.DevicePage_String_SyncDestination_USB + " ";
            }
            else
            {
                cardName = " " + EvtaTix.Properties.Resources.DevicePage_String_SyncDestination_Slot + " ";
            }

            return cardName;
        }

        /// <summary>
        /// Returns the size as a long. When the string is not a plain integer, every ASCII digit in
        /// it is kept and three zeros are appended, which multiplies by 1000. For example, "12.5
        /// GB" keeps "125" and returns 125000. A string with no digits gives "000", which is 0.
        /// </summary>
        private long ParseCardSize(string sizeStr)
        {
            long size = -1;
            bool canParse = long.TryParse(sizeStr, out size);
            if (!canParse)
            {
                char[] chars = sizeStr.ToCharArray();
                string numStr = string.Empty;
                for (int i = 0; i < chars.Length; i++)
                {
                    int charCode = chars[i];
                    // Codes 48 to 57 are the characters '0' to '9'. All other characters,
                    // including a minus sign and a decimal point, are dropped.
                    if (charCode > 47 && charCode < 58)
                    {
                        numStr += chars[i];
                    }
                }

                // If the digits plus the three zeros go past the long range, TryParse fails and
                // writes 0 to size.
                long.TryParse(numStr+"000", out size);

            }
            return size;
        }

        /// <summary>
        /// The user may not pick the card already in use, so Next is disabled for that entry. The
        /// cast assumes an item is selected.
        /// </summary>
        private void listbox_SlotList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListBoxItem selectedItem = this.listbox_SlotList.SelectedItem as ListBoxItem;
            CardInfo info = selectedItem.DataContext as CardInfo;

            this.button_SelectDestinationNext.IsEnabled = info.CardName == _originalCardInfo ? false : true;
        }

        /// <summary>
        /// First decision point. If the destination already has a gallery, panel 3 asks whether to
        /// use it. If not and Create is chosen, the dialog either finishes at once or shows panel 1
        /// to ask about the old gallery. If not and Move is chosen, a size check on the source
        /// gallery starts.
        /// </summary>
        private void SelectDestination_OnNextButtonClick(object sender, RoutedEventArgs e)
        {
            ListBoxItem selectedItem = this.listbox_SlotList.SelectedItem as ListBoxItem;
            this.SelectedCardInfo = selectedItem.DataContext as CardInfo;

            // Panel 0 holds the destination list and is hidden once the user moves past it.
            this.gridContent.Children[0].Visibility = System.Windows.Visibility.Collapsed;
            // The flag is compared as the exact text "True"; any other text is treated as no
            // gallery.
            if (this._selectedCardInfo.CardContainsMyGallery == "True")
            {
                Grid grid = this.gridContent.Children[3] as Grid;
                grid.Visibility = System.Windows.Visibility.Visible;
                (grid.Children[0] as TextBlock).Text = EvtaTix.Properties.Resources.SyncDestinationWindow_String_FoundGallery_1 + _selectedCardName + EvtaTix.Properties.Resources.SyncDestinationWindow_String_FoundGallery_2 + ".\n\n" + EvtaTix.Properties.Resources.SyncDestinationWindow_String_FoundGallery_3;
            }
            else
            {
                if ((bool)this.rb_SelectDestination_Create.IsChecked)
                {
                    // Move is disabled only when the card in use is not in the list. With no
                    // source gallery to keep or delete, the choice is passed to the page and the
                    // dialog shows its complete panel.
                    if (!this.rb_SelectDestination_Move.IsEnabled)
                    {
                        (Tag as devicesPage).CardSelected = _selectedCardInfo.CardName;
                        completeGrid.Visibility = System.Windows.Visibility.Visible;
                    }
                    else
                    {
                        // Panel 1 asks whether to delete or keep the gallery on the card now in
                        // use. Its radio buttons are filled with wrapping TextBlocks so long,
                        // localized sentences fit.
                        this.gridContent.Children[1].Visibility = System.Windows.Visibility.Visible;
                        StackPanel stackPanel = ((this.gridContent.Children[1] as Grid).Children[0] as StackPanel);

                        string textContent = EvtaTix.Properties.Resources.SyncDestinationWindow_String_Destination_NewGallery_1 + _selectedCardName + EvtaTix.Properties.Resources.SyncDestinationWindow_String_Destination_NewGallery_2 + ".\n\n";

                        if (this._selectedCardInfo.CardContainsMyGallery =="True")
                        {
                            textContent = textContent + EvtaTix.Properties.Resources.SyncDestinationWindow_String_Destination_NewGallery_3 + _selectedCardName + EvtaTix.Properties.Resources.SyncDestinationWindow_String_Destination_NewGallery_4 + ".\n\n"; 
                        }

                        (stackPanel.Children[0] as TextBlock).Text = textContent;

                        TextBlock textblock1 = new TextBlock();
                        textblock1.TextWrapping = TextWrapping.Wrap;
                        textblock1.Text = EvtaTix.Properties.Resources.SyncDestinationWindow_RadioButton_NewGallery_Delete_1 + _origianlCardName + EvtaTix.Properties.Resources.SyncDestinationWindow_RadioButton_NewGallery_Delete_2; ;
                        this.rb_NewGallery_Delete.Content = textblock1;

                        TextBlock textblock2 = new TextBlock();
                        textblock2.TextWrapping = TextWrapping.Wrap;
                        textblock2.Text = EvtaTix.Properties.Resources.SyncDestinationWindow_RadioButton_NewGallery_Keep_1 + _origianlCardName + EvtaTix.Properties.Resources.SyncDestinationWindow_RadioButton_NewGallery_Keep_2; ;
                        this.rb_NewGallery_Keep.Content = textblock2;
                    }
                }
                else
                {
                    // Move path. The source gallery's size is requested first. Because
                    // IsGetSourceGallery is false here, the size reply is handled by
                    // GetSourceSize.
                    StartSyncScreenOnProvence();
                    Hashtable ht = new Hashtable();
                    ht.Add(_currentDeviceInfo.DeviceID, _originalCardInfo);
                    DigitalFrame.TerminalManager.DFTM.Instance.SendMsg(SettingMsg.MSG_CHECK_CARD_GALLERY_SIZE, ht);
                    this.IsGalleryCheck = true;

                    this.textWaitingInformation.Text = EvtaTix.Properties.Resources.SyncDestinationWindow_String_SpaceChecking + "\n" + EvtaTix.Properties.Resources.SyncDestinationWindow_String_TimeCosumingTip;
                    this.waitingGrid.Visibility = System.Windows.Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Receives the size of the source gallery as text and passes it to one of two handlers.
        /// IsGetSourceGallery is cleared before the call, so each request is routed only once and
        /// the next reply defaults to GetSourceSize.
        /// </summary>
        public void GetGallerySize(string size)
        {
            if (this.IsGetSourceGallery)
            {
                this.IsGetSourceGallery = false;
                IsGetSourceGallery_SpaceCheck(size);
            }
            else
            {
                GetSourceSize(size);
            }
        }

        /// <summary>
        /// Parameterless delegate used to wrap lambdas for Dispatcher.Invoke.
        /// </summary>
        private delegate void UpdateStatus();

        /// <summary>
        /// Compares the destination's stated free space with the source gallery's size. Both are
        /// parsed before the UI work, and the UI work runs through the dispatcher so this method
        /// may be called from a non-UI thread.
        /// </summary>
        private void GetSourceSize(string size)
        {
            long selectedCardFreeSize = ParseCardSize(_selectedCardInfo.CardFreeSize);
            long originalCardUsedSize = ParseCardSize(size);

            this.Dispatcher.Invoke(DispatcherPriority.Normal, new UpdateStatus(() =>
            {
                this.waitingGrid.Visibility = System.Windows.Visibility.Collapsed;
                // A negative parse result counts as an unreadable size and shows the error panel
                // instead of a choice.
                if (originalCardUsedSize < 0 || selectedCardFreeSize < 0)
                {
                    this.errorGrid.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    // The test is strict. With free 2000 and used 1500, panel 2 offers the move.
                    // With free 1500 and used 1500, panel 5 reports that there is not enough
                    // space.
                    if (selectedCardFreeSize > originalCardUsedSize)
                    {
                        Grid grid = this.gridContent.Children[2] as Grid;
                        grid.Visibility = System.Windows.Visibility.Visible;
                        (grid.Children[0] as TextBlock).Text = EvtaTix.Properties.Resources.SyncDestinationWindow_String_MoveDestination_1 + _origianlCardName + EvtaTix.Properties.Resources.SyncDestinationWindow_String_MoveDestination_2 + _selectedCardName + EvtaTix.Properties.Resources.SyncDestinationWindow_String_MoveDestination_3;
                    }
                    else
                    {
                        Grid grid = this.gridContent.Children[5] as Grid;
                        grid.Visibility = System.Windows.Visibility.Visible;
                        (grid.Children[0] as TextBlock).Text = EvtaTix.Properties.Resources.SyncDestinationWindow_String_Destination_Not_Eonugh_1 + ".\n\n" + EvtaTix.Properties.Resources.SyncDestinationWindow_String_Destination_Not_Eonugh_3 + _selectedCardName + EvtaTix.Properties.Resources.SyncDestinationWindow_String_Destination_Not_Eonugh_4 + "?";
                    }                    
                }
            }
            ));
        }

        /// <summary>
        /// Answer "yes" on panel 3: the gallery already on the destination will be used. Panel 6
        /// then asks whether to delete or keep the gallery on the card in use, with each option
        /// naming that card.
        /// </summary>
        private void OnYesUseFoundGalleryClick(object sender, RoutedEventArgs e)
        {
            this.gridContent.Children[3].Visibility = System.Windows.Visibility.Collapsed;
            this.gridContent.Children[6].Visibility = System.Windows.Visibility.Visible;
            StackPanel stackpanel = this.rb_OldGallery_Delete.Parent as StackPanel;
            (stackpanel.Children[0] as TextBlock).Text = EvtaTix.Properties.Resources.SyncDestinationWindow_String_Destination_OldGallery_1 + _selectedCardName + EvtaTix.Properties.Resources.SyncDestinationWindow_String_Destination_OldGallery_2 + ".\n";

            TextBlock textblock1 = new TextBlock();
            textblock1.TextWrapping = TextWrapping.Wrap;
            textblock1.Text = EvtaTix.Properties.Resources.SyncDestinationWindow_RadioButton_OldGallery_Delete_1 + _origianlCardName + EvtaTix.Properties.Resources.SyncDestinationWindow_RadioButton_OldGallery_Delete_2; ;
            this.rb_OldGallery_Delete.Content = textblock1;

            TextBlock textblock2 = new TextBlock();
            textblock2.TextWrapping = TextWrapping.Wrap;
            textblock2.Text = EvtaTix.Properties.Resources.SyncDestinationWindow_RadioButton_OldGallery_Keep_1 + _origianlCardName + EvtaTix.Properties.Resources.SyncDestinationWindow_RadioButton_OldGallery_Keep_2; ;
            this.rb_OldGallery_Keep.Content = textblock2;
        }


        /// <summary>
        /// Ends the use-found-gallery path. Delete sends MSG_DELETE_CARD_GALLERY for the source
        /// card. FinishedDeleted then takes its final branch because neither routing flag is set,
        /// and that branch finishes the dialog. Keep finishes at once.
        /// </summary>
        private void UseOldGallery_OnButtonNextClick(object sender, RoutedEventArgs e)
        {
            this.gridContent.Children[6].Visibility = System.Windows.Visibility.Collapsed;

            if ((bool)this.rb_OldGallery_Delete.IsChecked)
            {
                StartSyncScreenOnProvence();
                Hashtable ht = new Hashtable();
                ht.Add(_currentDeviceInfo.DeviceID, _originalCardInfo);
                DigitalFrame.TerminalManager.DFTM.Instance.SendMsg(SettingMsg.MSG_DELETE_CARD_GALLERY, ht);
                this.IsDelete = true;

                this.textWaitingInformation.Text = EvtaTix.Properties.Resources.SyncDestinationWindow_String_Deleting + "\n" + EvtaTix.Properties.Resources.SyncDestinationWindow_String_TimeCosumingTip;
                this.waitingGrid.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                (Tag as devicesPage).CardSelected = _selectedCardInfo.CardName;
                // Sends the stop message and clears the flag directly, so SlotWindow_Closing will
                // not send it again.
                DigitalFrame.TerminalManager.DFTM.Instance.SendMsg(SettingMsg.MSG_STOP_MOVING_DEVICE_GALLERY, _currentDeviceInfo.DeviceID);
                this.IsStartSyncatProvence = false;
                this.completeGrid.Visibility = System.Windows.Visibility.Visible;
            }

        }

        /// <summary>
        /// Answer "no" on panel 3: the destination's existing gallery will not be used. Create
        /// leads to panel 1, with an added sentence about the gallery on the destination. Move
        /// leads to panel 4, which explains that the destination's gallery will be deleted before
        /// the move.
        /// </summary>
        private void OnNoUseFoundGalleryClick(object sender, RoutedEventArgs e)
        {
            this.gridContent.Children[3].Visibility = System.Windows.Visibility.Collapsed;
            
             
            if ((bool)this.rb_SelectDestination_Create.IsChecked)
            {
                this.gridContent.Children[1].Visibility = System.Windows.Visibility.Visible;
                StackPanel stackPanel = ((this.gridContent.Children[1] as Grid).Children[0] as StackPanel);
                (stackPanel.Children[0] as TextBlock).Text = EvtaTix.Properties.Resources.SyncDestinationWindow_String_Destination_NewGallery_1 + _selectedCardName + EvtaTix.Properties.Resources.SyncDestinationWindow_String_Destination_NewGallery_2 + ".\n\n" + EvtaTix.Properties.Resources.SyncDestinationWindow_String_Destination_NewGallery_3 + _selectedCardName + EvtaTix.Properties.Resources.SyncDestinationWindow_String_Destination_NewGallery_4 + ".\n\n";

                TextBlock textblock1 = new TextBlock();
                textblock1.TextWrapping = TextWrapping.Wrap;
                textblock1.Text = EvtaTix.Properties.Resources.SyncDestinationWindow_RadioButton_NewGallery_Delete_1 + _origianlCardName + EvtaTix.Properties.Resources.SyncDestinationWindow_RadioButton_NewGallery_Delete_2; ;
                this.rb_NewGallery_Delete.Content = textblock1;

                TextBlock textblock2 = new TextBlock();
                textblock2.TextWrapping = TextWrapping.Wrap;
                textblock2.Text = EvtaTix.Properties.Resources.SyncDestinationWindow_RadioButton_NewGallery_Keep_1 + _origianlCardName + EvtaTix.Properties.Resources.SyncDestinationWindow_RadioButton_NewGallery_Keep_2; ;
                this.rb_NewGallery_Keep.Content = textblock2;
            }
            else
            {
                this.gridContent.Children[4].Visibility = System.Windows.Visibility.Visible;
                ((this.gridContent.Children[4] as Grid).Children[0] as TextBlock).Text = EvtaTix.Properties.Resources.SyncDestinationWindow_String_MoveDestination_1 + _origianlCardName + EvtaTix.Properties.Resources.SyncDestinationWindow_String_MoveDestination_2 + _selectedCardName + EvtaTix.Properties.Resources.SyncDestinationWindow_String_MoveDestination_3 + ".\n\n" + EvtaTix.Properties.Resources.SyncDestinationWindow_String_Move_DeleteDestination_1 + _selectedCardName + EvtaTix.Properties.Resources.SyncDestinationWindow_String_Move_DeleteDestination_2; ;
            }
        }

        /// <summary>
        /// Confirms panel 4. It starts the size check with IsGetSourceGallery set, so the reply
        /// goes to IsGetSourceGallery_SpaceCheck. That method deletes the destination's gallery,
        /// and only then is the move sent.
        /// </summary>
        private void OnOldGalleryDeleteButtonClick(object sender, RoutedEventArgs e)
        {
            StartSyncScreenOnProvence();
            this.gridContent.Children[4].Visibility = System.Windows.Visibility.Collapsed;
            this.textWaitingInformation.Text = EvtaTix.Properties.Resources.SyncDestinationWindow_String_SpaceChecking + "\n" + EvtaTix.Properties.Resources.SyncDestinationWindow_String_TimeCosumingTip;
            this.waitingGrid.Visibility = System.Windows.Visibility.Visible;

            Hashtable ht = new Hashtable();
            ht.Add(_currentDeviceInfo.DeviceID, _originalCardInfo);
            DigitalFrame.TerminalManager.DFTM.Instance.SendMsg(SettingMsg.MSG_CHECK_CARD_GALLERY_SIZE, ht);
            this.IsGalleryCheck = true;
            this.IsGetSourceGallery = true;
            
        }

        /// <summary>
        /// Asks again for the source gallery's size after the destination's gallery is deleted.
        /// IsGetSourceGallery is not set here, so the reply goes to GetSourceSize and the user gets
        /// the move confirmation panel. Only the text update goes through the dispatcher, so the
        /// send may happen on the calling thread.
        /// </summary>
        public void FinishedDeleteDestinationCardGallery()
        {
            Hashtable ht = new Hashtable();
            ht.Add(_currentDeviceInfo.DeviceID, _originalCardInfo);
            DigitalFrame.TerminalManager.DFTM.Instance.SendMsg(SettingMsg.MSG_CHECK_CARD_GALLERY_SIZE, ht);
            this.IsGalleryCheck = true;
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new UpdateStatus(() =>
            {
                this.textWaitingInformation.Text = EvtaTix.Properties.Resources.SyncDestinationWindow_String_SpaceChecking + "\n" + EvtaTix.Properties.Resources.SyncDestinationWindow_String_TimeCosumingTip;
            }
           ));
        }

        /// <summary>
        /// Space check for the move-after-delete path. The free size compared is the CardFreeSize
        /// stored in _selectedCardInfo when the destination was chosen.
        /// </summary>
        private void IsGetSourceGallery_SpaceCheck(string size)
        {
            long selectedCardFreeSize = ParseCardSize(_selectedCardInfo.CardFreeSize);
            long originalCardUsedSize = ParseCardSize(size);

            this.Dispatcher.Invoke(DispatcherPriority.Normal, new UpdateStatus(() =>
            {
                if (originalCardUsedSize < 0 || selectedCardFreeSize < 0)
                {
                    this.errorGrid.Visibility = System.Windows.Visibility.Visible;
                    this.waitingGrid.Visibility = System.Windows.Visibility.Collapsed;
                }
                else
                {
                    // When there is room, the destination's gallery is deleted and
                    // IsMoveAfterDelete is set. FinishedDeleted will then send the move. The
                    // waiting panel stays up across both steps.
                    if (selectedCardFreeSize > originalCardUsedSize)
                    {
                        Hashtable ht = new Hashtable();
                        ht.Add(_currentDeviceInfo.DeviceID, _selectedCardInfo.CardName);
                        DigitalFrame.TerminalManager.DFTM.Instance.SendMsg(SettingMsg.MSG_DELETE_CARD_GALLERY, ht);
                        this.IsDelete = true;
                        this.IsMoveAfterDelete = true;
                    }
                    else
                    {
                        this.waitingGrid.Visibility = System.Windows.Visibility.Collapsed;
                        Grid grid = this.gridContent.Children[5] as Grid;
                        grid.Visibility = System.Windows.Visibility.Visible;
                        (grid.Children[0] as TextBlock).Text = EvtaTix.Properties.Resources.SyncDestinationWindow_String_Destination_Not_Eonugh_1 + EvtaTix.Properties.Resources.SyncDestinationWindow_String_Destination_Not_Eonugh_2 + ".\n\n" + EvtaTix.Properties.Resources.SyncDestinationWindow_String_Destination_Not_Eonugh_3 + _selectedCardName + EvtaTix.Properties.Resources.SyncDestinationWindow_String_Destination_Not_Eonugh_4 + "?";
                    }
                }
            }
            ));
        }

        /// <summary>
        /// Hides the panel grid that holds the clicked button, which must sit in a StackPanel
        /// inside a Grid. It then shows panel 1 with the new-gallery text and the delete/keep
        /// options for the card in use.
        /// </summary>
        private void OnCreateNewFolderButtonClick(object sender, RoutedEventArgs e)
        {
            (((sender as Button).Parent as StackPanel).Parent as Grid).Visibility = System.Windows.Visibility.Collapsed;

            Grid grid = this.gridContent.Children[1] as Grid;
            grid.Visibility = System.Windows.Visibility.Visible;
            
            StackPanel stackPanel = (grid.Children[0] as StackPanel);
            (stackPanel.Children[0] as TextBlock).Text = EvtaTix.Properties.Resources.SyncDestinationWindow_String_Destination_NewGallery_1 + _selectedCardName + EvtaTix.Properties.Resources.SyncDestinationWindow_String_Destination_NewGallery_2 + ".\n\n" + EvtaTix.Properties.Resources.SyncDestinationWindow_String_Destination_NewGallery_3 + _selectedCardName + EvtaTix.Properties.Resources.SyncDestinationWindow_String_Destination_NewGallery_4 + ".\n\n";

            TextBlock textblock1 = new TextBlock();
            textblock1.TextWrapping = TextWrapping.Wrap;
            textblock1.Text = EvtaTix.Properties.Resources.SyncDestinationWindow_RadioButton_NewGallery_Delete_1 + _origianlCardName + EvtaTix.Properties.Resources.SyncDestinationWindow_RadioButton_NewGallery_Delete_2; ;
            this.rb_NewGallery_Delete.Content = textblock1;

            TextBlock textblock2 = new TextBlock();
            textblock2.TextWrapping = TextWrapping.Wrap;
            textblock2.Text = EvtaTix.Properties.Resources.SyncDestinationWindow_RadioButton_NewGallery_Keep_1 + _origianlCardName + EvtaTix.Properties.Resources.SyncDestinationWindow_RadioButton_NewGallery_Keep_2; ;
            this.rb_NewGallery_Keep.Content = textblock2;
        }

        /// <summary>
        /// Starts the move. Unlike the other messages, its Hashtable uses named keys for device,
        /// source and destination. The messages that name a single card instead map DeviceID to
        /// that card's name.
        /// </summary>
        private void OnMoveButtonClick(object sender, RoutedEventArgs e)
        {
            Hashtable ht = new Hashtable();
            ht.Add("DEVICEGUID", _currentDeviceInfo.DeviceID);
            ht.Add("SOURCECARDNAME", _originalCardInfo);
            ht.Add("DESTINATIONCARDNAME", _selectedCardInfo.CardName);
            DigitalFrame.TerminalManager.DFTM.Instance.SendMsg(SettingMsg.MSG_MOVE_CARD_GALLERY, ht);
            this.IsMoving = true;

            this.textWaitingInformation.Text = EvtaTix.Properties.Resources.SyncDestinationWindow_String_Moving + "\n" + EvtaTix.Properties.Resources.SyncDestinationWindow_String_TimeCosumingTip; 
            this.waitingGrid.Visibility = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// After a move, deletes the gallery left on the source card. FinishedDeleted then takes
        /// its final branch and shows the complete panel.
        /// </summary>
        public void FinishedMovingGallery()
        {
            Hashtable ht = new Hashtable();
            ht.Add(_currentDeviceInfo.DeviceID, _originalCardInfo);
            DigitalFrame.TerminalManager.DFTM.Instance.SendMsg(SettingMsg.MSG_DELETE_CARD_GALLERY, ht);
            this.IsDelete = true;

            this.Dispatcher.Invoke(DispatcherPriority.Normal, new UpdateStatus(() =>
            {
                this.textWaitingInformation.Text = EvtaTix.Properties.Resources.SyncDestinationWindow_String_Deleting + "\n" + EvtaTix.Properties.Resources.SyncDestinationWindow_String_TimeCosumingTip;

            }
            ));
        }

        /// <summary>
        /// While any operation flag is set, closing is cancelled. If the user confirms, a stop
        /// message is sent for each running operation and its flag is cleared. The window stays
        /// open with its close button hidden, showing the cancelling text. Because base.OnClosing
        /// is not called on this path, the Closing event and SlotWindow_Closing do not run.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            if (this.IsMoving || this.IsGalleryCheck || this.IsDelete)
            {
                e.Cancel = true;
                if (MessageBox.Show(EvtaTix.Properties.Resources.SyncDestinationWindow_String_MessageBox_Cancel_Process, "", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    this.IsCanceling = true;
                    if (this.IsMoving)
                    {
                        this.IsMoving = false;
                        DigitalFrame.TerminalManager.DFTM.Instance.SendMsg(SettingMsg.MSG_STOP_MOVE_CARD_GALLERY, _currentDeviceInfo.DeviceID);
                    }
                    if (this.IsDelete)
                    {
                        this.IsDelete = false;
                        DigitalFrame.TerminalManager.DFTM.Instance.SendMsg(SettingMsg.MSG_STOP_DELETE_CARD_GALLERY, _currentDeviceInfo.DeviceID);
                    }
                    if (this.IsGalleryCheck)
                    {
                        this.IsGalleryCheck = false;
                        DigitalFrame.TerminalManager.DFTM.Instance.SendMsg(SettingMsg.MSG_STOP_CHECK_CARD_GALLERY_SIZE, _currentDeviceInfo.DeviceID);
                    }

                    // This is already on the UI thread, so Invoke runs the update at once. The
                    // second child of waitingGrid is hidden along with the close button, so the
                    // canceling message is all the user sees.
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new UpdateStatus(() =>
                    {
                        this.waitingGrid.Children[1].Visibility = System.Windows.Visibility.Hidden;
                        this.ButtonClose.Visibility = System.Windows.Visibility.Hidden;
                        this.textWaitingInformation.Text = EvtaTix.Properties.Resources.SyncDestinationWindow_String_Process_Canceling;

                    }
                   ));
                }
            }
            else
            {
                // With no operation running, the base call raises the Closing event, which runs
                // SlotWindow_Closing.
                base.OnClosing(e);
            }

        }

        /// <summary>
        /// Runs only for a close that goes ahead. It clears the page's reference to this window and
        /// sends the stop that matches a start still marked as open.
        /// </summary>
        private void SlotWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            (Tag as devicesPage)._slotwindow = null;
            if (this.IsStartSyncatProvence)
            {
                DigitalFrame.TerminalManager.DFTM.Instance.SendMsg(SettingMsg.MSG_STOP_MOVING_DEVICE_GALLERY, _currentDeviceInfo.DeviceID);
                this.IsStartSyncatProvence = false;
            }
        }

        /// <summary>
        /// Continues the flow after a gallery delete ends, choosing by routing flag.
        /// IsDeleteFoundGallery goes on to the new-gallery step. IsMoveAfterDelete sends the move.
        /// With neither flag set, the delete was the last step and the dialog completes. Each
        /// routing flag is cleared before it is acted on, so it is used only once.
        /// </summary>
        public void FinishedDeleted()
        {
            if (this.IsDeleteFoundGallery)
            {
                this.IsDeleteFoundGallery = false;
                this.NewGallery_FinishDeleteDestinationGallery();
            }
            else if (this.IsMoveAfterDelete)
            {
                this.IsMoveAfterDelete = false;

                // The move is sent from the calling thread, and only the status text is updated
                // through the dispatcher.
                Hashtable ht = new Hashtable();
                ht.Add("DEVICEGUID", _currentDeviceInfo.DeviceID);
                ht.Add("SOURCECARDNAME", _originalCardInfo);
                ht.Add("DESTINATIONCARDNAME", _selectedCardInfo.CardName);
                DigitalFrame.TerminalManager.DFTM.Instance.SendMsg(SettingMsg.MSG_MOVE_CARD_GALLERY, ht);
                this.IsMoving = true;

                this.Dispatcher.Invoke(DispatcherPriority.Normal, new UpdateStatus(() =>
                {
                    this.textWaitingInformation.Text = EvtaTix.Properties.Resources.SyncDestinationWindow_String_Moving + "\n" + EvtaTix.Properties.Resources.SyncDestinationWindow_String_TimeCosumingTip; 
                }));
            }
            else
            {
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new UpdateStatus(() =>
                {
                    (Tag as devicesPage).CardSelected = _selectedCardInfo.CardName;
                    DigitalFrame.TerminalManager.DFTM.Instance.SendMsg(SettingMsg.MSG_STOP_MOVING_DEVICE_GALLERY, _currentDeviceInfo.DeviceID);
                    this.IsStartSyncatProvence = false;
                    this.waitingGrid.Visibility = System.Windows.Visibility.Collapsed;
                    this.completeGrid.Visibility = System.Windows.Visibility.Visible;

                }
                ));
            }
        }



        /// <summary>
        /// Confirms panel 1. For Create onto a card with no gallery, Keep finishes at once and
        /// Delete removes the source gallery. If the destination has a gallery, that gallery is
        /// deleted first and FinishedDeleted continues through IsDeleteFoundGallery. Any other case
        /// goes straight to NewGallery_FinishDeleteDestinationGallery.
        /// </summary>
        private void NewGallery_OnButtonNextClick(object sender, RoutedEventArgs e)
        {
            (((sender as Button).Parent as StackPanel).Parent as Grid).Visibility = System.Windows.Visibility.Collapsed;

            // The flag is compared as the exact text "False" here and as "True" below, so any
            // other value falls through to NewGallery_FinishDeleteDestinationGallery.
            if ((bool)this.rb_SelectDestination_Create.IsChecked && _selectedCardInfo.CardContainsMyGallery == "False")
            {
                if ((bool)this.rb_NewGallery_Keep.IsChecked)
                {
                    (Tag as devicesPage).CardSelected = _selectedCardInfo.CardName;
                    completeGrid.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    // Guards against sending a second start message when the path already sent
                    // one.
                    if (!this.IsStartSyncatProvence)
                    {
                        StartSyncScreenOnProvence();
                    }

                    Hashtable ht = new Hashtable();
                    ht.Add(_currentDeviceInfo.DeviceID, _originalCardInfo);
                    DigitalFrame.TerminalManager.DFTM.Instance.SendMsg(SettingMsg.MSG_DELETE_CARD_GALLERY, ht);
                    this.IsDelete = true;

                    this.textWaitingInformation.Text = EvtaTix.Properties.Resources.SyncDestinationWindow_String_Deleting + "\n" + EvtaTix.Properties.Resources.SyncDestinationWindow_String_TimeCosumingTip;
                    this.waitingGrid.Visibility = System.Windows.Visibility.Visible;
                }
            }
            else
            {
                if (_selectedCardInfo.CardContainsMyGallery == "True")
                {
                    if (!this.IsStartSyncatProvence)
                    {
                        StartSyncScreenOnProvence();
                    }

                    Hashtable ht = new Hashtable();
                    ht.Add(_currentDeviceInfo.DeviceID, _selectedCardInfo.CardName);
                    DigitalFrame.TerminalManager.DFTM.Instance.SendMsg(SettingMsg.MSG_DELETE_CARD_GALLERY, ht);
                    this.IsDelete = true;
                    this.IsDeleteFoundGallery = true;
 
                    this.textWaitingInformation.Text = EvtaTix.Properties.Resources.SyncDestinationWindow_String_Deleting + "\n" + EvtaTix.Properties.Resources.SyncDestinationWindow_String_TimeCosumingTip;
                    this.waitingGrid.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    NewGallery_FinishDeleteDestinationGallery();
                }
            }
        }

        /// <summary>
        /// Last choice of the new-gallery path. If Delete is checked, the source gallery is removed
        /// and FinishedDeleted later completes the dialog. Otherwise the page gets the new card,
        /// the open start gets its stop, and the complete panel is shown.
        /// </summary>
        private void NewGallery_FinishDeleteDestinationGallery()
        {
            if ((bool)this.rb_NewGallery_Delete.IsChecked)
            {
                Hashtable ht = new Hashtable();
                ht.Add(_currentDeviceInfo.DeviceID, _originalCardInfo);
                DigitalFrame.TerminalManager.DFTM.Instance.SendMsg(SettingMsg.MSG_DELETE_CARD_GALLERY, ht);
                this.IsDelete = true;
                
                this.textWaitingInformation.Text = EvtaTix.Properties.Resources.SyncDestinationWindow_String_Deleting + "\n" + EvtaTix.Properties.Resources.SyncDestinationWindow_String_TimeCosumingTip;
                this.waitingGrid.Visibility = System.Windows.Visibility.Visible;


            }
            else
            {
                (Tag as devicesPage).CardSelected = _selectedCardInfo.CardName;
                DigitalFrame.TerminalManager.DFTM.Instance.SendMsg(SettingMsg.MSG_STOP_MOVING_DEVICE_GALLERY, _currentDeviceInfo.DeviceID);
                this.IsStartSyncatProvence = false;
                this.waitingGrid.Visibility = System.Windows.Visibility.Collapsed;
                this.completeGrid.Visibility = System.Windows.Visibility.Visible;
            }
        }

        /// <summary>
        /// Sends the stop for the start message and clears the flag, so closing the window will not
        /// send it a second time.
        /// </summary>
        public void SendStopMoveDeviceGallery()
        {
            DigitalFrame.TerminalManager.DFTM.Instance.SendMsg(SettingMsg.MSG_STOP_MOVING_DEVICE_GALLERY, _currentDeviceInfo.DeviceID);
            this.IsStartSyncatProvence = false;
        }

        /// <summary>
        /// Called when the flow ends from outside. It does not close the window; it shows the error
        /// panel when an operation was still flagged, and the complete panel otherwise.
        /// </summary>
        public void CloswWindowinDispatcher()
        {
            
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new UpdateStatus(() =>
                {
                    this.waitingGrid.Visibility = System.Windows.Visibility.Collapsed;
                    // All flags are cleared on the error path, including IsStartSyncatProvence.
                    // OnClosing then lets the window close, and SlotWindow_Closing sends no stop.
                    if (this.IsMoving || this.IsGalleryCheck || this.IsDelete)
                    {
                        string content = EvtaTix.Properties.Resources.SyncDestinationWindow_String_Error + "\n\n" + EvtaTix.Properties.Resources.SyncDestinationWindow_String_Fail_Internet;
                        this.errorGrid.Visibility = System.Windows.Visibility.Visible;
                        (this.errorGrid.Children[0] as TextBlock).Text = content;

                        this.IsMoving = false;
                        this.IsGalleryCheck = false;
                        this.IsDelete = false;
                        this.IsStartSyncatProvence = false;
                        return;

                    }
                    else
                    {
                        this.completeGrid.Visibility = System.Windows.Visibility.Visible;
                    }

                }
               ));

        }

        /// <summary>
        /// Sends the start message that matches the stop sent when the dialog completes, when the
        /// user keeps the gallery, or when the window closes. It sets the flag used by those stop
        /// sites and by the repeat-start guards, then asks the owner window to start its own sync
        /// screen.
        /// </summary>
        private void StartSyncScreenOnProvence()
        {
            DigitalFrame.TerminalManager.DFTM.Instance.SendMsg(SettingMsg.MSG_START_MOVING_DEVICE_GALLERY, _currentDeviceInfo.DeviceID);
            this.IsStartSyncatProvence = true;
            // Any exception here is swallowed, including the null from the as cast when Owner is
            // not an evtaTixMain, so the device operation still goes ahead.
            try
            {
                (Owner as evtaTixMain).StartSyncSreenOnKaleido();
            }
            catch
            {

            }
        }
    }
}
