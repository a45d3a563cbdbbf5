using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace WinClient.Tools
{
    public static class Gestures
    {
        /// <summary>
        /// Informs the task status (succeeded or not) of the hold gesture on a frameworkElement after the specified duration.
        /// </summary>
        /// <param name="duration">Duration before verifying if the button is still hold</param>
        /// <returns></returns>
        public static Task<bool> TouchHold(this FrameworkElement element, TimeSpan duration)
        {
            var timer = new DispatcherTimer();
            var task = new TaskCompletionSource<bool>();
            timer.Interval = duration;

            // If the user releases before the duration, we stop the timer and set the task result to false
            MouseButtonEventHandler touchUpHandler = delegate (object sender, MouseButtonEventArgs args)
            {
                timer.Stop();

                // The status guard stops a second release from setting the result again.
                if (task.Task.Status != TaskStatus.RanToCompletion)
                    task.SetResult(false);
            };

            element.PreviewMouseUp += touchUpHandler;

            // Once the duration time has elapsed... 
            timer.Tick += delegate (object sender, EventArgs args)
            {
                element.PreviewMouseUp -= touchUpHandler;
                timer.Stop();
                task.SetResult(true);
            };

            timer.Start();

            return task.Task;
        }
    }
}
