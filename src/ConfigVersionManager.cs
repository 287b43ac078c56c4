/*
 * Tracks which mod version the player last answered and, on the start screen, asks once per new
 * version whether to reset the main config to its defaults. Initialize must run first. It stores
 * the mod name, version, main ConfigFile and optional callback, and binds two bookkeeping entries
 * in a separate internal config file. A Harmony postfix on FejdStartup.Update calls TryShowPrompt
 * every frame. That pushes a YesNoPopup only when the stored version differs and no popup is
 * showing, then restyles the popup's fields by reflection. Either button records the decision and
 * the current version; the reset button also restores main-config entries to their defaults and
 * invokes the callback.
 */
using System;
using System.Collections.Generic;
using System.IO;
using BepInEx;
using BepInEx.Configuration;
using HarmonyLib;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Culinary_Horizons
{
    public static class ConfigVersionManager
    {
        /// <summary>
        /// While this is false, Log returns at its first line, so none of the class's diagnostic
        /// messages reach the plugin logger, including the ones from caught exceptions.
        /// </summary>
        private const bool EnableLogs = false;

        /// <summary>
        /// Resolved under Paths.ConfigPath in Initialize and created there if missing.
        /// </summary>
        private const string InternalFolderRelativePath = "SolvaVio/Internal";

        /// <summary>
        /// Section and keys inside the internal config file, not the main config, so resetting the
        /// main config never touches this bookkeeping.
        /// </summary>
        private const string SectionVersion = "Version";
        private const string KeyLastHandledVersion = "LastHandledVersion";
        private const string KeyLastDecision = "LastDecision";

        /// <summary>
        /// The two strings written to LastDecision; this class only records them and never reads
        /// them back.
        /// </summary>
        private const string DecisionResetToDefaults = "ResetToDefaults";
        private const string DecisionKeepCurrentSettings = "KeepCurrentSettings";

        // -------------------------------------------------------------------------
        // Popup texts
        // -------------------------------------------------------------------------
        private const string PromptTitleKey = "$config_update_title_DO";
        /// <summary>
        /// Each key goes through LocalizeOrFallback, so any key without a usable translation shows
        /// the matching fallback below instead.
        /// </summary>
        private const string PromptLine1Key = "$config_update_line_1_DO";
        private const string PromptLine2Key = "$config_update_line_2_DO";
        private const string PromptLine3Key = "$config_update_line_3_DO";
        private const string PromptLine4Key = "$config_update_line_4_DO";
        private const string PromptLine5Key = "$config_update_line_5_DO";

        /// <summary>
        /// {0} is the display name and {1} is the mod version; the title is formatted with the name
        /// only, and every body line gets both arguments, so a line may use either or neither.
        /// </summary>
        private const string PromptTitleFallback = "{0} Updated";
        private const string PromptLine1Fallback = "{0} has been updated to version {1}.";
        private const string PromptLine2Fallback = "This update includes new config values.";
        private const string PromptLine3Fallback = "Reset the configs to the new default values?";
        private const string PromptLine4Fallback = "- YES - apply the recommended defaults.";
        private const string PromptLine5Fallback = "- NO - keep your current settings.";

        // -------------------------------------------------------------------------
        // Popup visual style
        // -------------------------------------------------------------------------
        private const float HeaderFontSize = 26f;
        /// <summary>
        /// Body and button text auto-size between their min and max, while the header is set to a
        /// fixed size with auto-sizing off.
        /// </summary>
        private const float BodyFontSizeMax = 17.8f;
        private const float BodyFontSizeMin = 9f;
        private const float ButtonFontSizeMax = 18f;
        private const float ButtonFontSizeMin = 10f;

        /// <summary>
        /// Hex colours inserted into TextMeshPro rich-text color tags around each piece of popup
        /// text.
        /// </summary>
        private const string HeaderColor = "#FFC654";
        private const string BodyLine1Color = "#DADADA";
        private const string BodyLine2Color = "#D2D2D2";
        private const string BodyLine3Color = "#FFC654";
        private const string BodyLine4Color = "#E6E6E6";
        private const string BodyLine5Color = "#E6E6E6";
        private const string ButtonColor = "#FFC654";

        /// <summary>
        /// _modName names the internal file, while _modDisplayName, with underscores turned into
        /// spaces, appears in the popup text.
        /// </summary>
        private static string _modName;
        private static string _modDisplayName;
        private static string _modVersion;

        /// <summary>
        /// Only _mainConfig is reset to defaults; _internalConfig holds the version and decision
        /// entries.
        /// </summary>
        private static ConfigFile _mainConfig;
        private static ConfigFile _internalConfig;

        private static ConfigEntry<string> _lastHandledVersion;
        private static ConfigEntry<string> _lastDecision;

        /// <summary>
        /// Invoked after the reset values are saved, so the plugin can re-apply them; may be null.
        /// </summary>
        private static Action _onResetApplied;

        /// <summary>
        /// _initialized is set only at the end of Initialize; _promptOpen is true from ShowPrompt
        /// until a button callback's finally block runs.
        /// </summary>
        private static bool _initialized;
        private static bool _promptOpen;

        private static void Log(string message)
        {
            if (!EnableLogs) return;
            Culinary_HorizonsPlugin.Culinary_HorizonsLogger.LogInfo(message);
        }

        /// <summary>
        /// These read-only properties return an empty string before Initialize instead of throwing.
        /// </summary>
        public static bool IsInitialized => _initialized;
        public static string CurrentModVersion => _modVersion;

        public static string LastHandledVersion =>
            _lastHandledVersion != null ? _lastHandledVersion.Value : string.Empty;

        public static string LastDecision =>
            _lastDecision != null ? _lastDecision.Value : string.Empty;

        // -------------------------------------------------------------------------
        // Initialization
        // -------------------------------------------------------------------------
        public static void Initialize(
            string modName,
            string modVersion,
            ConfigFile mainConfig,
            Action onResetApplied = null)
        {
            // A second call is ignored without error, so the first call's name, version, config
            // and callback stay in effect.
            if (_initialized)
            {
                Log("Already initialized. Skipping.");
                return;
            }

            // All arguments are validated before any field is assigned, so a failing call leaves
            // the class uninitialized.
            if (string.IsNullOrWhiteSpace(modName))
                throw new ArgumentException("Mod name cannot be empty.", nameof(modName));

            if (string.IsNullOrWhiteSpace(modVersion))
                throw new ArgumentException("Mod version cannot be empty.", nameof(modVersion));

            if (mainConfig == null)
                throw new ArgumentNullException(nameof(mainConfig));

            _modName = modName;
            _modDisplayName = GetDisplayModName(modName);
            _modVersion = modVersion;
            _mainConfig = mainConfig;
            _onResetApplied = onResetApplied;

            // With modName "Culinary_Horizons" the file is Culinary_Horizons_Internal.cfg inside
            // SolvaVio/Internal under the BepInEx config folder.
            string internalFolderPath = Path.Combine(Paths.ConfigPath, InternalFolderRelativePath);
            Directory.CreateDirectory(internalFolderPath);

            string internalConfigPath = Path.Combine(internalFolderPath, _modName + "_Internal.cfg");
            _internalConfig = new ConfigFile(internalConfigPath, true);

            // Both entries default to an empty string, and modVersion was checked to be non-blank,
            // so on a first install LastHandledVersion differs from the version and the prompt is
            // shown.
            _lastHandledVersion = _internalConfig.Bind(
                SectionVersion,
                KeyLastHandledVersion,
                "",
                "Last mod version where the configuration update prompt was handled.");

            _lastDecision = _internalConfig.Bind(
                SectionVersion,
                KeyLastDecision,
                "",
                "Last configuration update decision. Possible values: ResetToDefaults, KeepCurrentSettings.");

            // Writes the file so it exists on disk even before any decision is made.
            _internalConfig.Save();

            // Set last: if creating the folder or file throws, the class stays uninitialized and
            // TryShowPrompt keeps returning silently.
            _initialized = true;

            Log(
                "Initialized. " +
                "ModVersion=" + _modVersion + ", " +
                "LastHandledVersion=" + _lastHandledVersion.Value);
        }

        /// <summary>
        /// For example, "Culinary_Horizons" becomes "Culinary Horizons".
        /// </summary>
        private static string GetDisplayModName(string modName)
        {
            return string.IsNullOrWhiteSpace(modName) ? "" : modName.Replace("_", " ");
        }

        // -------------------------------------------------------------------------
        // Decision logic
        // -------------------------------------------------------------------------
        public static bool ShouldShowPrompt()
        {
            // Throws InvalidOperationException for any caller that runs before Initialize.
            EnsureInitialized();
            // Any difference, older or newer, triggers the prompt; case is ignored, so "1.2.0-Beta"
            // and "1.2.0-beta" count as the same version.
            return !string.Equals(_lastHandledVersion.Value, _modVersion, StringComparison.OrdinalIgnoreCase);
        }

        // -------------------------------------------------------------------------
        // Prompt
        // -------------------------------------------------------------------------
        public static void TryShowPrompt()
        {
            // This runs every frame from the start-screen patch, so it must return quietly before
            // Initialize; checking _initialized first keeps ShouldShowPrompt from throwing.
            if (!_initialized)
                return;

            // Without this, the next frame would push a second copy of the dialog while ours is
            // still open.
            if (_promptOpen)
                return;

            if (!ShouldShowPrompt())
                return;

            // When either popup check fails nothing is recorded, so the prompt is retried on a
            // later frame.
            if (!UnifiedPopup.IsAvailable())
                return;

            if (UnifiedPopup.IsVisible())
                return;

            ShowPrompt();
        }

        private static void ShowPrompt()
        {
            EnsureInitialized();

            // Set before pushing and cleared only by the button callbacks, which stops
            // TryShowPrompt from re-entering on the next frame.
            _promptOpen = true;

            string title = BuildPromptTitle();
            string body = BuildPromptBody();

            Log("Showing config update prompt.");

            // Reset is the yes callback and keep is the no callback; ApplyPopupVisualStyle rebinds
            // the buttons in the same order.
            UnifiedPopup.Push(new YesNoPopup(
                title,
                body,
                OnResetSelected,
                OnKeepSelected,
                false,
                false));

            // Runs after Push so the popup's fields already hold this dialog; the header and body
            // are then rewritten with colours and sizes.
            ApplyPopupVisualStyle();
        }

        private static string BuildPromptTitle()
        {
            // With the fallback template, the title reads "Culinary Horizons Updated".
            string rawTitle = LocalizeOrFallback(PromptTitleKey, PromptTitleFallback);
            return SafeFormat(rawTitle, _modDisplayName);
        }

        private static string BuildPromptBody()
        {
            string rawLine1 = LocalizeOrFallback(PromptLine1Key, PromptLine1Fallback);
            string rawLine2 = LocalizeOrFallback(PromptLine2Key, PromptLine2Fallback);
            string rawLine3 = LocalizeOrFallback(PromptLine3Key, PromptLine3Fallback);
            string rawLine4 = LocalizeOrFallback(PromptLine4Key, PromptLine4Fallback);
            string rawLine5 = LocalizeOrFallback(PromptLine5Key, PromptLine5Fallback);

            string line1 = SafeFormat(rawLine1, _modDisplayName, _modVersion);
            string line2 = SafeFormat(rawLine2, _modDisplayName, _modVersion);
            string line3 = SafeFormat(rawLine3, _modDisplayName, _modVersion);
            string line4 = SafeFormat(rawLine4, _modDisplayName, _modVersion);
            string line5 = SafeFormat(rawLine5, _modDisplayName, _modVersion);

            return
                "<color=" + BodyLine1Color + ">" + line1 + "</color>\n" +
                "<color=" + BodyLine2Color + ">" + line2 + "</color>\n\n" +
                "<color=" + BodyLine3Color + ">" + line3 + "</color>\n" +
                "<color=" + BodyLine4Color + ">" + line4 + "</color>\n" +
                "<color=" + BodyLine5Color + ">" + line5 + "</color>";
        }

        private static string BuildYesButtonText()
        {
            // Uses the game's own yes label when localization exists, otherwise the literal "YES";
            // the no button does the same.
            string yes = Localization.instance != null ? Localization.instance.Localize("$menu_yes") : "YES";
            return "<color=" + ButtonColor + ">" + yes + "</color>";
        }

        private static string BuildNoButtonText()
        {
            string no = Localization.instance != null ? Localization.instance.Localize("$menu_no") : "NO";
            return "<color=" + ButtonColor + ">" + no + "</color>";
        }

        /// <summary>
        /// Returns the fallback when there is no Localization instance, when the result is blank,
        /// when the key comes back unchanged (an untranslated key), or when localizing throws.
        /// </summary>
        private static string LocalizeOrFallback(string key, string fallback)
        {
            try
            {
                if (Localization.instance == null)
                    return fallback;

                string localized = Localization.instance.Localize(key);

                if (string.IsNullOrWhiteSpace(localized))
                    return fallback;

                if (localized == key)
                    return fallback;

                return localized;
            }
            catch
            {
                return fallback;
            }
        }

        /// <summary>
        /// A translation with bad placeholders, such as "{2}" when only two arguments are passed,
        /// makes string.Format throw; the raw template is shown instead.
        /// </summary>
        private static string SafeFormat(string template, params object[] args)
        {
            try
            {
                return string.Format(template, args);
            }
            catch
            {
                return template;
            }
        }

        private static void ApplyPopupVisualStyle()
        {
            try
            {
                // UnifiedPopup's fields are read by reflection through AccessTools; the ?. means a
                // field that cannot be found yields null, and that part of the styling is skipped.
                object popup = AccessTools.Field(typeof(UnifiedPopup), "instance")?.GetValue(null);

                if (popup == null)
                {
                    Log("UnifiedPopup instance not found. Visual style was not applied.");
                    return;
                }

                Button buttonLeft = AccessTools.Field(typeof(UnifiedPopup), "buttonLeft")?.GetValue(popup) as Button;
                Button buttonRight = AccessTools.Field(typeof(UnifiedPopup), "buttonRight")?.GetValue(popup) as Button;

                TextMeshProUGUI headerText =
                    AccessTools.Field(typeof(UnifiedPopup), "headerText")?.GetValue(popup) as TextMeshProUGUI;

                TextMeshProUGUI bodyText =
                    AccessTools.Field(typeof(UnifiedPopup), "bodyText")?.GetValue(popup) as TextMeshProUGUI;

                TMP_Text buttonLeftText =
                    AccessTools.Field(typeof(UnifiedPopup), "buttonLeftText")?.GetValue(popup) as TMP_Text;

                TMP_Text buttonRightText =
                    AccessTools.Field(typeof(UnifiedPopup), "buttonRightText")?.GetValue(popup) as TMP_Text;

                // The title is rebuilt rather than read back, then wrapped in the header colour at
                // a fixed font size.
                if (headerText != null)
                {
                    headerText.enableAutoSizing = false;
                    headerText.fontSize = HeaderFontSize;
                    headerText.richText = true;
                    headerText.text = "<color=" + HeaderColor + ">" + BuildPromptTitle() + "</color>";
                }

                if (bodyText != null)
                {
                    bodyText.enableAutoSizing = true;
                    bodyText.fontSizeMin = BodyFontSizeMin;
                    bodyText.fontSizeMax = BodyFontSizeMax;
                    bodyText.richText = true;
                    bodyText.text = BuildPromptBody();
                }

                // Removing all listeners before adding ours means each click runs exactly one of
                // our callbacks; both buttons are forced active.
                if (buttonLeft != null)
                {
                    buttonLeft.onClick.RemoveAllListeners();
                    buttonLeft.onClick.AddListener(OnResetSelected);
                    buttonLeft.gameObject.SetActive(true);
                }

                if (buttonRight != null)
                {
                    buttonRight.onClick.RemoveAllListeners();
                    buttonRight.onClick.AddListener(OnKeepSelected);
                    buttonRight.gameObject.SetActive(true);
                }

                // Left is labelled yes and right is labelled no, matching the listeners bound
                // above.
                if (buttonLeftText != null)
                {
                    buttonLeftText.enableAutoSizing = true;
                    buttonLeftText.fontSizeMin = ButtonFontSizeMin;
                    buttonLeftText.fontSizeMax = ButtonFontSizeMax;
                    buttonLeftText.richText = true;
                    buttonLeftText.text = BuildYesButtonText();
                }

                if (buttonRightText != null)
                {
                    buttonRightText.enableAutoSizing = true;
                    buttonRightText.fontSizeMin = ButtonFontSizeMin;
                    buttonRightText.fontSizeMax = ButtonFontSizeMax;
                    buttonRightText.richText = true;
                    buttonRightText.text = BuildNoButtonText();
                }

                Log("Popup visual style applied.");
            }
            catch (Exception e)
            {
                // A failure here leaves the popup with its default look; the buttons still work
                // through the callbacks given to YesNoPopup.
                Log("Failed to apply popup visual style:\n" + e);
            }
        }

        // -------------------------------------------------------------------------
        // Callbacks
        // -------------------------------------------------------------------------
        private static void OnResetSelected()
        {
            try
            {
                // The popup is closed first; whatever fails afterwards, finally still clears
                // _promptOpen.
                UnifiedPopup.Pop();

                // ResetMainConfigToDefaults catches per-entry failures itself, but if it throws,
                // the decision and version are not recorded, so the prompt returns on a later
                // frame.
                ResetMainConfigToDefaults();
                _lastDecision.Value = DecisionResetToDefaults;
                // Its Save writes the whole internal file, which also persists the LastDecision
                // value set just above.
                MarkCurrentVersionHandled();

                Log("Player selected reset to defaults.");
            }
            catch (Exception e)
            {
                Log("Error while processing reset selection:\n" + e);
            }
            finally
            {
                // Cleared even after an error, so TryShowPrompt can show the dialog again if the
                // version was not marked as handled.
                _promptOpen = false;
            }
        }

        private static void OnKeepSelected()
        {
            try
            {
                UnifiedPopup.Pop();

                // Same order as the reset path: the decision is set before
                // MarkCurrentVersionHandled saves the internal file.
                _lastDecision.Value = DecisionKeepCurrentSettings;
                MarkCurrentVersionHandled();

                Log("Player selected keep current settings.");
            }
            catch (Exception e)
            {
                Log("Error while processing keep selection:\n" + e);
            }
            finally
            {
                _promptOpen = false;
            }
        }

        // -------------------------------------------------------------------------
        // Reset
        // -------------------------------------------------------------------------
        public static void ResetMainConfigToDefaults()
        {
            // Public, so it can run without the prompt, but it throws before Initialize.
            EnsureInitialized();

            int changedCount = 0;
            int totalCount = 0;

            var errors = new List<Exception>();

            foreach (KeyValuePair<ConfigDefinition, ConfigEntryBase> kvp in _mainConfig)
            {
                totalCount++;

                ConfigEntryBase entry = kvp.Value;

                try
                {
                    object currentValue = entry.BoxedValue;
                    object defaultValue = entry.DefaultValue;

                    // Equals compares the boxed values, so unchanged entries are skipped; with 10
                    // entries and 3 changed, the log shows Changed=3, Total=10.
                    if (Equals(currentValue, defaultValue))
                        continue;

                    entry.BoxedValue = defaultValue;
                    changedCount++;
                }
                catch (Exception e)
                {
                    // A failing entry is collected and the loop goes on, so one bad entry does not
                    // block the rest.
                    errors.Add(e);
                    Log(string.Format(
                        "Failed to reset config entry: [{0}] {1}\n{2}",
                        kvp.Key.Section,
                        kvp.Key.Key,
                        e));
                }
            }

            // Saved once after the loop, even when some entries failed.
            _mainConfig.Save();

            try
            {
                // Runs after the save; an exception from the callback is counted with the entry
                // errors.
                _onResetApplied?.Invoke();
            }
            catch (Exception e)
            {
                errors.Add(e);
                Log("Failed to apply config values after reset:\n" + e);
            }

            // Errors are only counted in this log line and never rethrown to the caller.
            Log(string.Format(
                "Reset finished. Changed={0}, Total={1}, Errors={2}",
                changedCount,
                totalCount,
                errors.Count));
        }

        // -------------------------------------------------------------------------
        // Internal helpers
        // -------------------------------------------------------------------------
        public static void MarkCurrentVersionHandled()
        {
            // After this, ShouldShowPrompt returns false until the mod reports a different
            // version.
            EnsureInitialized();

            _lastHandledVersion.Value = _modVersion;
            _internalConfig.Save();

            Log("Marked version handled: " + _modVersion);
        }

        private static void EnsureInitialized()
        {
            if (!_initialized)
                throw new InvalidOperationException("ConfigVersionManager is not initialized. Call Initialize() first.");
        }

        /// <summary>
        /// A postfix on the start-screen Update; TryShowPrompt's early returns make it cheap on
        /// frames with nothing to do.
        /// </summary>
        [HarmonyPatch(typeof(FejdStartup), "Update")]
        private static class FejdStartup_Update_Patch
        {
            private static void Postfix()
            {
                TryShowPrompt();
            }
        }
    }
}
