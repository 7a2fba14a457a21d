using System;

namespace CloudStoragePicker.V240.WPFUI.Commands.FilePane
{
    /// <summary>
    /// The 2.40 file pane's bindable commands: an action run with the command's parameter when it
    /// is of the type the action takes (else the command does nothing), and enabled as can says.
    /// </summary>
    internal static class CommandOf
    {
        public static ModelCommand Run(Action action, Func<bool> can = null)
        {
            return new ModelCommand(parameter => action(), can == null ? (Func<object, bool>)null : parameter => can());
        }

        public static ModelCommand Run<T>(Action<T> action, Func<T, bool> can = null) where T : class
        {
            return new ModelCommand(parameter =>
            {
                var argument = parameter as T;
                if (argument != null)
                    action(argument);
            }, can == null ? (Func<object, bool>)null : parameter => parameter is T && can((T)parameter));
        }
    }
}
