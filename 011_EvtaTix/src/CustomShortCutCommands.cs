/*
 * Defines application-wide routed commands that carry their own keyboard shortcuts. Each command
 * is created on the first read of its property and then cached in a static field, so every binding
 * that uses it shares one instance. All five are owned by evtaTixMain and each gets a single key
 * gesture: Ctrl+S, Ctrl+N, Ctrl+U, Ctrl+Q, or F1 alone for help.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media.Animation;
 

namespace EvtaTix
{
    /// <summary>
    /// A Static class to store our custom commands that are not available in WPF
    /// </summary>
    public static class CustomShortCutCommands
    {
        /// <summary>
        /// Backing fields stay null until the matching property is first read; every later read
        /// returns the same object, so command bindings and menu items that reference the property
        /// resolve to one command.
        /// </summary>
        static RoutedUICommand subcribeChannelCommand;
        static RoutedUICommand addGroupCommand;
        static RoutedUICommand updateAllCommand;
        static RoutedUICommand exitAppCommand;
        static RoutedUICommand _helpCommand;        
        public static RoutedUICommand SubcribeChannelCommand
        {
            get
            {
                // Only on first access is the gesture collection built and the command created;
                // its display text and its name are the same string.
                if (subcribeChannelCommand == null)
                {
                    InputGestureCollection subcribeChannelGestures = new InputGestureCollection();
                    // Ctrl+S is stored as one of the command's own input gestures, so the
                    // keystroke can invoke the command without a separate KeyBinding.
                    subcribeChannelGestures.Add(new KeyGesture(Key.S, ModifierKeys.Control));
                    subcribeChannelCommand = new RoutedUICommand("SubcribeChannel", "SubcribeChannel", typeof(evtaTixMain), subcribeChannelGestures);
                }

                return subcribeChannelCommand;
            }
        }

        public static RoutedUICommand AddGroupCommand
        {
            get
            {
                if (addGroupCommand == null)
                {
                    InputGestureCollection addGroupGestures = new InputGestureCollection();
                    addGroupGestures.Add(new KeyGesture(Key.N, ModifierKeys.Control));
                    addGroupCommand = new RoutedUICommand("AddGroup", "AddGroup", typeof(evtaTixMain), addGroupGestures);
                }
                return addGroupCommand;
            }
        }

        public static RoutedUICommand UpdateAllCommand
        {
            get
            {
                if (updateAllCommand == null)
                {
                    InputGestureCollection updateAllGestures = new InputGestureCollection();
                    updateAllGestures.Add(new KeyGesture(Key.U,  ModifierKeys.Control));
                    updateAllCommand = new RoutedUICommand("UpdateAll", "UpdateAll", typeof(evtaTixMain),updateAllGestures);
                }
                return updateAllCommand;
            }
        }

        public static RoutedUICommand ExitAppCommand
        {
            get
            {
                if (exitAppCommand == null)
                {
                    InputGestureCollection exitAppGestures = new InputGestureCollection();
                    exitAppGestures.Add(new KeyGesture(Key.Q, ModifierKeys.Control));
                    exitAppCommand = new RoutedUICommand("ExitApp", "ExitApp", typeof(evtaTixMain), exitAppGestures);
                }
                return exitAppCommand;
            }
        }

        public static RoutedUICommand HelpCommand
        {
            get
            {
                if (_helpCommand == null)
                {
                    InputGestureCollection helpGestures = new InputGestureCollection();
                    // This gesture has no modifier; KeyGesture accepts function keys on their own,
                    // while letter keys like those above need Ctrl or another modifier.
                    helpGestures.Add(new KeyGesture(Key.F1));
                    _helpCommand = new RoutedUICommand("EyeStageHelp", "EyeStageHelp", typeof(evtaTixMain), helpGestures);
                }
                return _helpCommand;
            }
        }
    }
}
