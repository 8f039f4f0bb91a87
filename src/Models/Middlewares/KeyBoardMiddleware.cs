/*
 * Turns system-wide key presses into store actions for the camera controller. The single instance
 * installs a global keyboard hook and tracks held keys in _pressedKeys. It learns the store only
 * when an action first passes through the middleware that GetKey returns. On each key-down it
 * first tries Ctrl+Alt combinations, then single digits, Q, T and the arrow keys. Single keys act
 * only while the window is active, the monitoring tab is open and the controller status is neither
 * None nor Booting. _handledCombinationRoleIds records what has already fired, so held or
 * auto-repeated keys do not dispatch again, and OnKeyUp removes entries whose keys are no longer
 * held.
 */
using System.Collections.Generic;
using System.Linq;
using Gma.System.MouseKeyHook;
using Redux;
using RoleSettingApp.Actions;
using RoleSettingApp.Models.States;
using System.Windows.Forms;
using Keys = System.Windows.Forms.Keys;

namespace RoleSettingApp.Models.Middlewares
{
    public class KeyBoardMiddleware
    {
        /// <summary>
        /// Created on first access to the class, and its constructor installs the global hook, so
        /// touching Instance starts listening to keys pressed anywhere on the desktop.
        /// </summary>
        public static KeyBoardMiddleware Instance { get; } = new KeyBoardMiddleware();

        // 状態を格納するフィールド
        private readonly HashSet<Keys> _pressedKeys;
        /// <summary>
        /// Ids already dispatched whose keys have not been released: 1 to 10 for plain digits and
        /// Ctrl+Alt+digit, 11 to 20 for Ctrl+Alt+Win+digit, and negated key codes for Ctrl+Alt+Q
        /// and Ctrl+Alt+T.
        /// </summary>
        private readonly HashSet<int> _handledCombinationRoleIds;
        private IKeyboardMouseEvents? _globalHook;
        private static readonly int _maxPageNumber = 5;  // Max page number for left, right key
        private static readonly int _minPageNumber = 1;  // Min page number for left, right key
        private IWindowProcess _windowProcess;
        /// <summary>
        /// Stays null until the first action is dispatched through the GetKey middleware; until
        /// then the tab check reports false and no single-key shortcut fires.
        /// </summary>
        private IStore<State>? _store;

        // Dictionary to map (Keys key to Role Set ID)
        private readonly Dictionary<Keys, int> _keyToRoleSetIdMap = new() {
            { Keys.NumPad1, 1 }, { Keys.NumPad2, 2 }, { Keys.NumPad3, 3 }, { Keys.NumPad4, 4 }, { Keys.NumPad5, 5 }, { Keys.NumPad6, 6 }, { Keys.NumPad7, 7 }, { Keys.NumPad8, 8 }, { Keys.NumPad9, 9 }, { Keys.NumPad0, 10 },
            { Keys.D1, 1 }, { Keys.D2, 2 }, { Keys.D3, 3 }, { Keys.D4, 4 }, { Keys.D5, 5 }, { Keys.D6, 6 }, { Keys.D7, 7 }, { Keys.D8, 8 }, { Keys.D9, 9 }, { Keys.D0, 10 },
        };
        /// <summary>
        /// The digit map above gives the number row and the keypad the same ids 1 to 10, with 0
        /// meaning 10. In this map only the keys are tested on key-down; the strings are never
        /// read, and HandleSpecialKeys picks the action by key code.
        /// </summary>
        private readonly Dictionary<Keys, string> _specialKeyMap = new()
        {
            { Keys.Q, "StopRoleSet" },
            { Keys.T, "ToggleTallyLock" },
            { Keys.Right, "GoToNextPage" },
            { Keys.Left, "GoToPreviousPage" }
        };

        /// <summary>
        /// Starts with no keys held, installs the hook, and uses WindowProcess.Instance for the
        /// focus check until SetWindowProcess replaces it.
        /// </summary>
        private KeyBoardMiddleware()
        {
            _pressedKeys = [];
            _handledCombinationRoleIds = [];
            InitializeGlobalHook();
            _windowProcess = WindowProcess.Instance;
        }

        /// <summary>
        /// Unhooks and disposes the global hook when the garbage collector finalizes the instance;
        /// Instance keeps a static reference to it, so this does not happen while the program runs.
        /// </summary>
        ~KeyBoardMiddleware()
        {
            DisposeGlobalHook();
        }

        /// <summary>
        /// Replaces the object whose IsAppActive result gates every single-key shortcut.
        /// </summary>
        public void SetWindowProcess(IWindowProcess windowProcess)
        {
            _windowProcess = windowProcess;
        }

        /// <summary>
        /// Redux middleware factory: the returned dispatcher stores the store reference on every
        /// action and passes the action on unchanged, so the key handlers can read state and
        /// dispatch through it.
        /// </summary>
        public System.Func<Dispatcher, Dispatcher> GetKey(IStore<State> store)
        {
            return next => new Dispatcher((Redux.IAction action) =>
                      {
                          _store = store;
                          return next(action);
                      });
        }

        // Implementation: Initialize the global event hook
        private void InitializeGlobalHook()
        {
            // Prevent multiple registrations
            if (_globalHook == null)
            {
                // Use MouseKeyHook library's Hook.GlobalEvents()
                _globalHook = Hook.GlobalEvents();
                // Both handlers receive keys pressed in any application; focus is checked inside
                // OnKeyDown, not by the hook.
                _globalHook.KeyDown += OnKeyDown;
                _globalHook.KeyUp += OnKeyUp;
            }
        }

        // Implementation: Dispose the global event hook (prevent memory leaks)
        private void DisposeGlobalHook()
        {
            if (_globalHook != null)
            {
                _globalHook.KeyDown -= OnKeyDown;
                _globalHook.KeyUp -= OnKeyUp;
                _globalHook.Dispose();
                _globalHook = null;
            }
        }

        // Keyboard: Storing the state of key left or down
        // Process: Call the appropriate handling method on key press.
        private void OnKeyDown(object? sender, KeyEventArgs e)
        {
            // Add the pressed key to the state
            _pressedKeys.Add(e.KeyCode);

            // Ctrl+Alt combinations are still acted on when the window is inactive or another tab
            // is shown; only single-key shortcuts stop here.
            if (!_windowProcess.IsAppActive() || !IsMonitoringTabActive())
            {
                // Still check for specific combinations even if the requirements are not met in order to detect specific combinations.
                _ = CheckAndHandleCombination();
                return; // If either is false, stop further processing.
            }

            // True only when a Ctrl+Alt+digit combination dispatched on this key-down; it then
            // blocks the plain-digit path below, so one press does not start two role sets.
            bool combinationHandled = CheckAndHandleCombination(); // Check for specific combinations.

            // Check if the pressed key is a digit for role set selection
            // at this point, if Numpad or the number line are pressed in combination with other key and is potentially a valid role set key, it wont be suppressed as we want to have the option to detect specific combinations.
            if (_keyToRoleSetIdMap.TryGetValue(e.KeyCode, out int roleSetId))
            {
                // Only handle individual role set keys if a combination wasn't just handled
                if (_windowProcess.IsAppActive() && IsMonitoringTabActive() && IsMcoConnected() &&
                    !_handledCombinationRoleIds.Contains(roleSetId) && !_handledCombinationRoleIds.Contains(roleSetId + 10) && !combinationHandled)
                {
                    // Marking the event handled stops the keystroke from going further, and this
                    // happens only when the shortcut is actually acted on.
                    e.Handled = true;
                    // Example: pressing 3 adds id 3 to the handled set, so auto-repeated key-downs
                    // are ignored until a key-up clears it; without Ctrl and Alt held, any key-up
                    // clears it.
                    HandleRoleSetKey(roleSetId);
                }
            }
            // Check if the pressed key is a special key for tally lock or next page
            else if (_specialKeyMap.ContainsKey(e.KeyCode))
            {
                // Handled code detailed in above else if statement
                if (_windowProcess.IsAppActive() && IsMonitoringTabActive() && IsMcoConnected() &&
                    !_handledCombinationRoleIds.Contains(-(int)e.KeyCode))
                {
                    e.Handled = true;
                    // Q, T and the arrow keys are not recorded in the handled set, so each
                    // auto-repeated key-down acts again; holding Right steps pages until the upper
                    // bound is reached.
                    HandleSpecialKeys(e.KeyCode);
                }
            }
        }

        // Keyboard: Storing the state of key released
        private void OnKeyUp(object? sender, KeyEventArgs e)
        {
            // Remove the released key from the state
            _ = _pressedKeys.Remove(e.KeyCode);
            // Removals are collected first because a HashSet cannot be modified while it is being
            // enumerated.
            var roleIdsToRemove = new HashSet<int>();
            foreach (int roleId in _handledCombinationRoleIds)
            {
                // Negative special ids always fail this check, so they clear on the next key-up of
                // any key; digit ids stay while Ctrl, Alt, the Win key when required, and the
                // digit are all still held.
                if (!IsCombinationCurrentlyPressedForRoleId(roleId))
                {
                    _ = roleIdsToRemove.Add(roleId);
                }
            }

            // Remove the collected IDs from the main set.
            _ = _handledCombinationRoleIds.RemoveWhere(roleIdsToRemove.Contains);
        }

        // State: Check whether a specific key combination has been pressed.
        // Control Keys: Ctrl + Alt + single key or Ctrl + Alt + Win + key combinations for role sets. Ctrl + Alt + T for Tally Lock. Ctrl + Alt + Q for Role Stop.
        private bool CheckAndHandleCombination()
        {
            // Ctrl or Alt are not pressed -> Exit from KeyDown; do not perform processing
            if (!IsCtrlPressed() || !IsAltPressed())
            {
                // A Ctrl key and an Alt key must both be held, whether the generic, left or right
                // code is reported.
                return false; // Exit conditions not met
            }

            // Check for special combination keys first (Ctrl+Alt+Q, Ctrl+Alt+T, etc.)
            if (_pressedKeys.Contains(Keys.Q))
            {
                // The key codes for Q and T are positive, so negating them gives ids that cannot
                // collide with role ids 1 to 20.
                const int qSpecialId = -(int)Keys.Q; // Negative to avoid conflicts with role IDs
                if (!_handledCombinationRoleIds.Contains(qSpecialId) && IsMcoConnected())
                {
                    // The Q and T branches do not return, so a digit held in the same chord is
                    // still checked below; Q or T alone makes the method return false.
                    HandleSpecialCombinationKeys(Keys.Q);
                    _ = _handledCombinationRoleIds.Add(qSpecialId);
                }
            }
            else if (_pressedKeys.Contains(Keys.T))
            {
                const int tSpecialId = -(int)Keys.T; // Negative to avoid conflicts with role IDs
                if (!_handledCombinationRoleIds.Contains(tSpecialId) && IsMcoConnected())
                {
                    HandleSpecialCombinationKeys(Keys.T);
                    _ = _handledCombinationRoleIds.Add(tSpecialId);
                }
            }

            // Handle non-negative numbers for role combination shortcuts
            foreach (var kvp in _keyToRoleSetIdMap)
            {
                Keys item = kvp.Key;
                int baseRoleSetId = kvp.Value; // This is the base ID (1-10) Where 10 is 0 on the keyboard

                if (_pressedKeys.Contains(item)) // Check if the digit key is pressed
                {
                    // Either Win key moves the id into the second bank: Ctrl+Alt+Win+NumPad4 gives
                    // 4 + 10 = 14, and Ctrl+Alt+Win+0 gives 10 + 10 = 20.
                    bool isWinKeyPressed = _pressedKeys.Contains(Keys.LWin) || _pressedKeys.Contains(Keys.RWin);
                    int roleId = baseRoleSetId;
                    if (isWinKeyPressed)
                    {
                        roleId = baseRoleSetId + 10;
                    }

                    // Ensure this specific combination hasn't just been triggered by us, and MCO is up
                    if (!_handledCombinationRoleIds.Contains(roleId) && IsMcoConnected())
                    {
                        // Unlike single digits, this id is absolute and not offset by the
                        // monitoring page, so Ctrl+Alt+3 requests role set 3 on any page.
                        HandleRoleSetCombinationKey(roleId); // Handle the combination.
                        _ = _handledCombinationRoleIds.Add(roleId);
                        // Stops at the first held digit that has not yet fired, so each key-down
                        // dispatches at most one role set.
                        return true; // Combination handled
                    }
                }
            }
            return false;
        }

        // State: Check whether the key combination is still pressed.
        private bool IsCombinationCurrentlyPressedForRoleId(int roleId)
        {
            if (roleId <= 0) return false; // Ignore special commands for now

            int baseId = roleId;
            bool isLWin = false;
            // Ids 11 to 20 come from Win combinations: 14 maps back to base 4 and also needs a Win
            // key still held, while ids 1 to 10 ignore the Win key.
            if (roleId > 10)
            {
                baseId = roleId - 10;
                isLWin = true;
            }

            // Find the keys associated with this role ID.
            IEnumerable<Keys> keysForRole = _keyToRoleSetIdMap
                .Where(p => p.Value == baseId)
                .Select(p => p.Key);

            bool ctrlPressed = IsCtrlPressed();
            bool altPressed = IsAltPressed();

            // If Ctrl or Alt are not pressed, the combination is broken
            if (!ctrlPressed || !altPressed)
            {
                return false;
            }

            // Check if LWin is required but not pressed
            var isLWinPressed = _pressedKeys.Contains(Keys.LWin) || _pressedKeys.Contains(Keys.RWin);
            if (isLWin && !isLWinPressed)
            {
                return false;
            }

            // Check if any related key to this roleId is still pressed
            foreach (Keys key in keysForRole)
            {
                // The number-row key and the keypad key for the base id both count, because both
                // map to the same base id.
                if (_pressedKeys.Contains(key))
                {
                    return true; // A key related to this roleId is pressed
                }
            }

            // No key related to this roleId is pressed
            return false;
        }

        // State: Check if CTRL is pressed. CTRL/R is Keys.RControlKey and CTRL/L is Keys.LControlKey
        private bool IsCtrlPressed() => _pressedKeys.Contains(Keys.ControlKey) ||
                                      _pressedKeys.Contains(Keys.LControlKey) ||
                                      _pressedKeys.Contains(Keys.RControlKey);

        // State: Check if ALT is pressed. ALT is Keys.Menu, ALT/R is Keys.RMenu and ALT/L is Keys.LMenu
        private bool IsAltPressed() => _pressedKeys.Contains(Keys.Menu) ||
                                      _pressedKeys.Contains(Keys.LMenu) ||
                                      _pressedKeys.Contains(Keys.RMenu);

        // State: Check if Monitoring Menu is active
        private bool IsMonitoringTabActive()
        {
            // A null store yields null, which is not equal to MonitoringSetting, so this reports
            // false before the first dispatch.
            return _store?.GetState().ApplicationState.MenuTabSelected == MenuTab.MonitoringSetting;
        }

        // State: Check if MCO is connected
        private bool IsMcoConnected()
        {
            // Every status other than None and Booting counts as connected, including Running.
            return _store?.GetState().McoState.Status != MachineStatus.None && _store?.GetState().McoState.Status != MachineStatus.Booting;
        }

        // Behavioral: Handle role set key press using middleware
        private void HandleRoleSetKey(int roleSetId)
        {
            int? pageNumber = _store?.GetState().ApplicationState.CurrentMonitoringMenuPage;
            McoState? mcoState = _store?.GetState().McoState;

            // Check if the pageNumber is valid
            if (!pageNumber.HasValue)
            {
                return; // Skip handling if pageNumber is invalid
            }

            NLog.LogManager.GetCurrentClassLogger().Debug($"{roleSetId} key pressed");
            // Recorded here so that auto-repeat of the held digit does not start the set again.
            _ = _handledCombinationRoleIds.Add(roleSetId);
            // Plain digits are relative to the monitoring page, ten per page: on page 2, key 3
            // gives (2 - 1) * 10 + 3 = 13, and key 0 on page 5 gives 4 * 10 + 10 = 50.
            _store?.Dispatch(new McoStartRequestedAction
            {
                ActiveRoleSet = new ActiveRoleSet { Id = ((pageNumber - 1) * 10) + roleSetId ?? 0 }
            });
        }

        // Behavioral:Handle role set shortcut key combination using middleware
        private void HandleRoleSetCombinationKey(int roleSetId)
        {
            _ = _store?.GetState().McoState;

            if (!IsMcoConnected()) return;

            NLog.LogManager.GetCurrentClassLogger().Debug($"{roleSetId} key pressed");
            _store?.Dispatch(new McoStartRequestedAction
            {
                ActiveRoleSet = new ActiveRoleSet { Id = roleSetId }
            });
        }

        // Behavioral: Handle special keys using middleware
        private void HandleSpecialKeys(Keys keyCode)
        {
            // Reached only from OnKeyDown after the focus, tab and connection checks; any key
            // other than these four is ignored.
            switch (keyCode)
            {
                case Keys.Q:
                    StopRoleSet();
                    break;
                case Keys.T:
                    ToggleTallyLock();
                    break;
                case Keys.Left:
                    GoToPreviousPage();
                    break;
                case Keys.Right:
                    GoToNextPage();
                    break;
            }
        }

        // Behavioral: Handle special key combinations using middleware
        private void HandleSpecialCombinationKeys(Keys keyCode)
        {
            // Only Q and T have a Ctrl+Alt form, so the arrow keys never reach this method.
            if (!IsMcoConnected()) return;

            switch (keyCode)
            {
                case Keys.Q:
                    StopRoleSet();
                    break;
                case Keys.T:
                    ToggleTallyLock();
                    break;
            }
        }

        // Behavioral: Respond with either Tally Lock On or Tally Lock OFF
        private void ToggleTallyLock()
        {
            // A missing store or Settings gives null, which is treated like Off, so the request
            // asks for On.
            OnOff? currentTallyLock = _store?.GetState().McoState.Settings?.TallyLock;
            var newTallyLock = currentTallyLock == OnOff.On ? OnOff.Off : OnOff.On;

            NLog.LogManager.GetCurrentClassLogger().Debug("T key pressed");
            _store?.Dispatch(new UpdateMcoSettingsTallyLockRequestedAction
            {
                TallyLock = newTallyLock
            });
        }

        // Behavioral: Stop Role Start if machine is currently running
        private void StopRoleSet()
        {
            // A stop is requested only while the status is Running; in any other connected state
            // the key does nothing.
            var isMachineRunning = _store?.GetState().McoState?.Status == MachineStatus.Running;
            if (isMachineRunning)
            {
                NLog.LogManager.GetCurrentClassLogger().Debug("Q key pressed");
                _store?.Dispatch(new McoStopRequestedAction());
            }
        }

        // Behavioral: Go to next page; Capped by MaxPageNumber
        private void GoToNextPage()
        {
            int? currentMonitoringMenuPage = _store?.GetState().ApplicationState.CurrentMonitoringMenuPage;

            // A null page compares false, so nothing is dispatched; page 4 goes to 5, and page 5
            // stays where it is.
            if (currentMonitoringMenuPage < _maxPageNumber)
            {
                NLog.LogManager.GetCurrentClassLogger().Debug("Right key pressed");

                // Using middleware
                _store?.Dispatch(new MonitoringPageChangedAction
                {
                    PageNumber = currentMonitoringMenuPage.Value + 1
                });
            }
        }

        // Behavioral: Go to previous page; Capped by MinPageNumber
        private void GoToPreviousPage()
        {
            int? currentMonitoringMenuPage = _store?.GetState().ApplicationState.CurrentMonitoringMenuPage;

            // Page 2 goes to 1; page 1 or a null page dispatches nothing.
            if (currentMonitoringMenuPage > _minPageNumber)
            {
                NLog.LogManager.GetCurrentClassLogger().Debug("Left key pressed");

                // Using middleware
                _store?.Dispatch(new MonitoringPageChangedAction
                {
                    PageNumber = currentMonitoringMenuPage.Value - 1
                });
            }
        }
    }
}
