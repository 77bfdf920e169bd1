/*
 * A window that opens hyperlink targets with the system's default handler and lets the user drag
 * it with the left mouse button. The press handler records the pointer position and sets a flag.
 * While the flag is set, the move handler shifts the Margin by each pointer delta. The release
 * handler clears the flag.
 */
using Torlavex.AppBase.Helper;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using System.Windows.Navigation;


namespace TorlaVex.AccountPay.View
{
    /// <summary>
    /// VipPrivilegeBuyControl.xaml 的交互逻辑
    /// </summary>
    public partial class VipPrivilegeBuyControl : Window
    {
        public VipPrivilegeBuyControl()
        {
            InitializeComponent();
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // Process.Start on the URI text hands it to the shell, which picks the registered
            // handler for its scheme.
            Process.Start(e.Uri.ToString());
        }

        private void UserControl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                isDragging = true;
                startPoint = e.GetPosition(this);
            }
        }
        private bool isDragging = false;
        private Point startPoint;

        private void UserControl_MouseMove(object sender, MouseEventArgs e)
        {
            if (isDragging)
            {
                Point currentPosition = e.GetPosition(this);

                double deltaX = currentPosition.X - startPoint.X;
                double deltaY = currentPosition.Y - startPoint.Y;

                // The right and bottom margins are forced to zero; a pointer move from (10,10) to
                // (15,12) grows the left margin by 5 and the top margin by 2.
                Margin = new Thickness(Margin.Left + deltaX, Margin.Top + deltaY, 0, 0);

                // Resetting the start point makes each move apply only the step since the previous
                // event, not the total since the press.
                startPoint = currentPosition;
            }
        }
        private void UserControl_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                isDragging = false;
            }
        }
    }
}
