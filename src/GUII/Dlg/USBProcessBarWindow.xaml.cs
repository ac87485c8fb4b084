/*
 * Shows a progress bar while a background worker scans for the USB list, retrying until the
 * USBDecoderCardModel singleton reports success. The worker is created here, wired up, handed to
 * that model and started from the constructor. Progress reported through it moves the bar, and
 * completion sets the dialog result. Closing the window asks the worker to cancel.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Threading;
using XSpliteS.Model;
namespace XSpliteS.GUII.Dlg
{
    /// <summary>
    /// USBProcessBarWindow.xaml 的交互逻辑
    /// </summary>
    public partial class USBProcessBarWindow : Window
    {
        /// <summary>
        /// The same worker is handed to the model in StartThread, so the model's progress reports
        /// reach this window's ProgressChanged.
        /// </summary>
        BackgroundWorker m_backgroundworker = new BackgroundWorker();
        public USBProcessBarWindow()
        {                     
            InitializeComponent();
            if (Global.SetWindowIcon() != null)
            {
                Icon = (ImageSource)Global.SetWindowIcon();
            }
            StartThread();            
        }

        private void StartThread()
        {
            m_backgroundworker.DoWork += new DoWorkEventHandler(backgroundWork_DoWork);
            m_backgroundworker.RunWorkerCompleted += CompleteWork;
            m_backgroundworker.ProgressChanged += ProgressChanged;
            // This must be set before the model calls ReportProgress, since BackgroundWorker
            // throws if progress reporting is off.
            m_backgroundworker.WorkerReportsProgress = true;
            m_backgroundworker.WorkerSupportsCancellation = true;
            USBDecoderCardModel usbc = USBDecoderCardModel.GetInst();
            usbc.SetBackgroundWorker(m_backgroundworker);
            m_backgroundworker.RunWorkerAsync();            
        }

        private void Window_Activated(object sender, EventArgs e)
        {
        }
        private void backgroundWork_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker bw = sender as BackgroundWorker;
            bool retValue = false;
            // Cancellation is only checked after this loop ends, so the loop keeps scanning until
            // GetAllUSBList returns true.
            do //Scan again until the USB list has been read
            {
                retValue = false;
                USBDecoderCardModel usbc = USBDecoderCardModel.GetInst();
                retValue = usbc.GetAllUSBList();
            } while (!retValue);

            if (bw.CancellationPending)
            {
                e.Cancel = true;
                return;
            }
        }
        public void ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            progressBarJob.Value = e.ProgressPercentage;
        }
        public void CompleteWork(object sender, RunWorkerCompletedEventArgs e)
        {
            // A cancelled run leaves DialogResult unset.
            if (e.Cancelled)
            {
                return;
            }
            // A scan that threw closes the window as failed.
            DialogResult = e.Error == null;
        }
        private void Window_Closed(object sender, EventArgs e)
        {

        }
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
             m_backgroundworker.CancelAsync();//停止线程的原理：通过设置线程的一个停止属性，从线程内部来停止
            // Holds the closing thread for one second after the cancel request.
            System.Threading.Thread.Sleep(1000);
        }

    }
}
