/*
 * Implements a message window with one to three buttons, a self-closing timed variant, and wait
 * views that stay up while work runs. Each constructor removes ButtonGrid children from the end
 * down to the buttons it uses, and most try to attach the window to the application's main window.
 * The wait views dim the parent, then poll every 500 ms for either a dispatcher operation or a
 * Task to finish, closing the window when it does. Window_Closing restores the parent's opacity
 * and re-enables the owner for every display path. A Button1 labeled "Cancel" cancels the supplied
 * token instead of closing.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using System.Timers;
using System.Threading;

namespace NS_3D_Projection
{
    /// <summary>
    /// Interaction logic for MsgBox.xaml
    /// </summary>
    public partial class MsgBox : Window
    {
        /// <summary>
        /// This timer raises Elapsed on a thread-pool thread, which is why CleanupAndCloseWorkTask
        /// has to marshal Close back to the dispatcher.
        /// </summary>
        System.Timers.Timer workerTaskTimer;
        /// <summary>
        /// This is set only by ShowDialogAsWaitTask, and while it is non-null a "Cancel" press on
        /// Button1 goes to ProcessCancel.
        /// </summary>
        CancellationTokenSource tokenSrcWorkerTaskCancel;

        public object DispatcherPriority { get; private set; }

        /// <summary>
        /// This holds the Content text of the clicked button, and it stays null when the box closes
        /// by timer, by a wait completing, or by a Cancel press that goes to ProcessCancel.
        /// </summary>
        public string strButtonPressed;

        /// <summary>
        /// Only SetLocationAndMainWindow sets this, and Window_Closing reads it to restore the main
        /// window's opacity.
        /// </summary>
        MainWindow MainWin;
        Window parentWin;
        DispatcherTimer MsgDurationTimer = new DispatcherTimer();
        /// <summary>
        /// This is true only for the timed constructor. It suppresses dimming in
        /// SetLocationAndMainWindow and starts the duration timer in Window_Loaded.
        /// </summary>
        bool bTimed;

        private void MsgDurationTimer_Tick(object sender, EventArgs e)
        {
            // The timer is stopped first so it cannot tick again while the window is closing.
            MsgDurationTimer.Stop();
            DialogResult = false;
            this.Close();
        }

        public MsgBox(string p_strMessage, int p_nMSecToDisplay)
        {
            InitializeComponent();
            // This must be set before SetLocationAndMainWindow runs, because that method reads it
            // to skip dimming.
            bTimed = true;
            SetLocationAndMainWindow();
            MessageGrid.RowDefinitions[1].Height = new GridLength(0);

            // Removing from the end keeps the indexes valid: with 3 children, index 2 goes,
            // leaving 2, then index 1 goes, leaving only the first button.
            if (this.ButtonGrid.Children.Count == 3)
                this.ButtonGrid.Children.RemoveAt(2);
            if (this.ButtonGrid.Children.Count == 2)
                this.ButtonGrid.Children.RemoveAt(1);
            this.Message.Text = p_strMessage;
            MsgDurationTimer.Tick += new EventHandler(MsgDurationTimer_Tick);
            // The timer starts in Window_Loaded, not here. For example, 2000 gives a two-second
            // display after the window has rendered.
            MsgDurationTimer.Interval = new TimeSpan(0, 0, 0, 0, p_nMSecToDisplay);
        }

        public MsgBox(string p_strMessage, Window p_winParent)
        {
            InitializeComponent();

            Owner = p_winParent;
            // The owner is disabled but not dimmed here, and Window_Closing re-enables it through
            // Owner.
            Owner.IsEnabled = false;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;

            if (this.ButtonGrid.Children.Count == 3)
                this.ButtonGrid.Children.RemoveAt(2);
            if (this.ButtonGrid.Children.Count == 2)
                this.ButtonGrid.Children.RemoveAt(1);
            this.Button1.Width = 100;
            this.Message.Text = p_strMessage;
            this.Button1.Content = "OK";
        }

        public MsgBox(string p_strMessage, string p_strButton1)
        {
            InitializeComponent();
            SetLocationAndMainWindow();

            if (this.ButtonGrid.Children.Count == 3)
                this.ButtonGrid.Children.RemoveAt(2);
            if (this.ButtonGrid.Children.Count == 2)
                this.ButtonGrid.Children.RemoveAt(1);

            this.Button1.Width = 150;
            this.Message.Text = p_strMessage;
            this.Button1.Content = p_strButton1;
        }

        /// <summary>
        /// Only the third button is removed, so Button1 and Button2 both stay.
        /// </summary>
        public MsgBox(string p_strMessage, string p_strButton1, string p_strButton2)
        {
            InitializeComponent();
            SetLocationAndMainWindow();
            if (this.ButtonGrid.Children.Count == 3)
                this.ButtonGrid.Children.RemoveAt(2);

            Button1.Width = 120;
            Button2.Width = 120;

            this.Message.Text = p_strMessage;
            this.Button1.Content = p_strButton1;
            this.Button2.Content = p_strButton2;
        }

        public MsgBox(string p_strMessage, string p_strButton1, string p_strButton2, string p_strButton3)
        {
            InitializeComponent();
            SetLocationAndMainWindow();
            this.Message.Text = p_strMessage;
            this.Button1.Content = p_strButton1;
            this.Button2.Content = p_strButton2;
            this.Button3.Content = p_strButton3;
        }

        /// <summary>
        /// The wait label is taken from Button1's content, so the box must be built with that text
        /// as the first button. Show returns at once, so the caller has to close the box.
        /// </summary>
        public void ShowAsWait()
        {
            ButtonGrid.Visibility = Visibility.Collapsed;
            WaitText.Text = Button1.Content.ToString();
            WaitText.Visibility = Visibility.Visible;
            MessageGrid.Background = System.Windows.Media.Brushes.Transparent;
            MessageGrid.Opacity = 0.6;
            Show();
        }

        public void ShowAsWait(Window p_winParent)
        {
            // A null parent shows nothing.
            if (p_winParent != null)
            {
                parentWin = p_winParent;

                p_winParent.Opacity = 0.5;
                p_winParent.IsEnabled = false;
                Owner = p_winParent;
                WindowStartupLocation = WindowStartupLocation.CenterOwner;

                ButtonGrid.Visibility = Visibility.Collapsed;
                WaitText.Text = Button1.Content.ToString();
                WaitText.Visibility = Visibility.Visible;
                MessageGrid.Background = System.Windows.Media.Brushes.Transparent;
                MessageGrid.Opacity = 0.6;
                Show();
            }
        }
        DispatcherTimer workActionTimer;
        DispatcherOperation workActionOp;
        /// <summary>
        /// The work is queued on this window's own dispatcher at Loaded priority, so it runs on the
        /// UI thread after the dialog loads. The timer and the queued work are set up before
        /// ShowDialog because ShowDialog blocks until the window closes.
        /// </summary>
        public void ShowDialogAsWaitAction(Window p_winParent, Action workAction)
        {
            if (p_winParent != null)
            {
                parentWin = p_winParent;

                p_winParent.Opacity = 0.5;
                p_winParent.IsEnabled = false;
                Owner = p_winParent;
                WindowStartupLocation = WindowStartupLocation.CenterOwner;

                ButtonGrid.Visibility = Visibility.Collapsed;
                WaitText.Text = Button1.Content.ToString();
                WaitText.Visibility = Visibility.Visible;
                MessageGrid.Background = System.Windows.Media.Brushes.Transparent;
                MessageGrid.Opacity = 0.6;

                // Setup timer to close dialog when the work operation completes.
                workActionTimer = new DispatcherTimer();
                workActionTimer.Interval = new TimeSpan(0, 0, 0, 0, 500);
                workActionTimer.Tick += WorkActionTimerTick;
                workActionTimer.Start();

                // Start up task work operation.
                workActionOp = Dispatcher.BeginInvoke(workAction, System.Windows.Threading.DispatcherPriority.Loaded);

                ShowDialog();
            }
        }

        Task workerTask;
        /// <summary>
        /// The button grid stays visible here, so a Button1 labeled "Cancel" can reach
        /// ProcessCancel while the task runs.
        /// </summary>
        public void ShowDialogAsWaitTask(Window p_winParent, Task workTask, CancellationTokenSource tokenCancel)
        {
            if(p_winParent != null)
            {
                parentWin = p_winParent;

                p_winParent.Opacity = 0.5;

                Owner = p_winParent;
                WindowStartupLocation = WindowStartupLocation.CenterOwner;

                MessageGrid.Background = System.Windows.Media.Brushes.Transparent;
                MessageGrid.Opacity = 0.6;

                // Set work task and start it up
                workerTask = workTask;
                tokenSrcWorkerTaskCancel = tokenCancel;
                // Task.Start throws for a task that has already been started, so the caller must
                // pass an unstarted task.
                workerTask.Start();
                   
                // Setup time to close dialog when work operation completes.
                workerTaskTimer = new System.Timers.Timer(500);
                workerTaskTimer.Elapsed += WorkerTaskTimerTick;
                workerTaskTimer.Start();

                ShowDialog();
            }
        }

        void WorkActionTimerTick(object sender, EventArgs e)
        {
            // Ticks cannot be processed while the work runs on the UI thread, so the close happens
            // on the first tick after the operation finishes.
            if (workActionOp.Status == DispatcherOperationStatus.Completed)
            {
                workActionTimer.Stop();
                workActionTimer = null;
                this.Close();
            }
        }

        private void WorkerTaskTimerTick(object sender, ElapsedEventArgs e)
        {
            // The field is checked because a pool-thread tick can still arrive after cleanup has
            // cleared it.
            if(workerTaskTimer != null)
            {
                // IsCompleted is also true for faulted and canceled tasks, so any outcome closes
                // the box.
                if(workerTask != null && workerTask.IsCompleted)
                {
                    CleanupAndCloseWorkTask();
                    return;
                }

                if(workerTask != null && workerTask.IsCanceled)
                {
                    CleanupAndCloseWorkTask();
                    return;
                }
            }
        }

        private void CleanupAndCloseWorkTask()
        {
            workerTaskTimer.Stop();
            // The handler is detached and the field cleared before closing, so later ticks take no
            // further action.
            workerTaskTimer.Elapsed -= WorkerTaskTimerTick;
            workerTaskTimer = null;
            // Close has to run on the UI thread. Invoke blocks the timer thread until the close
            // has been processed.
            this.Dispatcher.Invoke(() => { this.Close(); }, System.Windows.Threading.DispatcherPriority.Render);
        }

        //  Timer for the closing of the message box after time expires.
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Only the timed constructor sets bTimed, so other boxes never start the duration
            // timer.
            if (bTimed)
            {
                Dispatcher.Invoke(() => { }, System.Windows.Threading.DispatcherPriority.ContextIdle); // Let the window finish rendering so the message is visible before the timer starts.
                MsgDurationTimer.Start();
            }
        }

        // Show message with MainWindow as parent window.
        private void SetLocationAndMainWindow()
        {
            // This requires Application.Current.MainWindow to be set. The exact type check means a
            // window of any other type leaves the box unowned.
            System.Type type  = System.Windows.Application.Current.MainWindow.GetType();
            if (type == typeof(MainWindow))
            {
                MainWin = (MainWindow)System.Windows.Application.Current.MainWindow;
                // Timed boxes leave the main window at full opacity.
                if (!bTimed)
                    MainWin.Opacity = 0.5;

                this.Owner = MainWin;
                this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // A left press anywhere on the window that reaches this handler drags the window.
            if (e.ButtonState == MouseButtonState.Pressed && e.ChangedButton == MouseButton.Left)
                this.DragMove();
        }

        private void Button1_Click(object sender, RoutedEventArgs e)
        {
            strButtonPressed = Button1.Content.ToString();
            // With a token present, "Cancel" does not close the box. It stays open until the
            // worker timer sees the task finish.
            if (strButtonPressed == "Cancel" && tokenSrcWorkerTaskCancel != null)
            {
                ProcessCancel();
                return;
            }
            Close();
        }

        private void Button2_Click(object sender, RoutedEventArgs e)
        {
            strButtonPressed = Button2.Content.ToString();
            Close();
        }

        private void Button3_Click(object sender, RoutedEventArgs e)
        {
            strButtonPressed = Button3.Content.ToString();
            Close();
        }

        internal void UpdateText(string p_strMessage)
        {
            Message.Text = p_strMessage;
            // The empty ContextIdle invoke lets pending layout and render run, so the new text
            // appears even when the caller keeps the UI thread busy.
            Dispatcher.Invoke(() => { }, System.Windows.Threading.DispatcherPriority.ContextIdle);
        }

        /// <summary>
        /// This undoes the dimming and disabling done by whichever constructor or Show method was
        /// used.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if(MainWin != null)
                MainWin.Opacity = 1;
            if (parentWin != null)
                parentWin.Opacity = 1;
            if (Owner != null)
                Owner.IsEnabled = true;
        }

        /// <summary>
        /// This is async void, so any exception from the awaited task is caught here rather than
        /// reaching the click handler. The task itself still holds its outcome for the caller.
        /// </summary>
        private async void ProcessCancel()
        {
            try
            {
                // This will throw a OperationCanceledException to the caller if a long running operation is currently taking place.
                tokenSrcWorkerTaskCancel.Cancel();
                // Awaiting a canceled task throws OperationCanceledException, a faulted one its
                // own exception; the caller reads the task's outcome once the box closes.
                await workerTask;
            }
            catch (Exception)
            {
                // We got canceled or the task failed, so just forfeit waiting for task. Just break out and cleanup
            }
        }
    }
}
