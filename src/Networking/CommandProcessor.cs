/*
 * Routes command responses to handlers that callers registered under the request's time value. A
 * caller registers a success callback, and optionally an error handler, under that time. When the
 * matching response arrives, Process runs the right handler and removes it. Both dictionaries are
 * static, so all callers share one set of pending requests. A failed response first goes through
 * CheckDefaultErrors, which logs it and, for four statuses, turns off saving and shows a dialog.
 * Flush drops everything pending and fails each error handler.
 */
using System;
using System.Collections.Generic;
using ConcreteSharedLogic.src;
using UnityEngine;

namespace Networking
{
    public class CommandProcessor
    {
        /// <summary>
        /// Success callbacks, keyed by the Time of the request whose response they wait for.
        /// </summary>
        static Dictionary<long, Action<byte[]>> _callbacks = new Dictionary<long, Action<byte[]>>();
        /// <summary>
        /// Error handlers, keyed the same way as the callbacks. An entry is removed only on a
        /// failed response or by Flush.
        /// </summary>
        static Dictionary<long, Action<ResponseStatus>> _errorHandlers = new Dictionary<long, Action<ResponseStatus>>();

        public static void Process(CmdResponse resp)
        {
            // On failure the default dialogs run and the error handler is called, and the success
            // callback is dropped without running.
            if (resp.Status != ResponseStatus.Success)
            {
                CheckDefaultErrors(resp);

                // The error handler is optional, so a failure with no handler only gets the
                // default handling.
                if (_errorHandlers.ContainsKey(resp.Time))
                {
                    _errorHandlers[resp.Time](resp.Status);
                    _errorHandlers.Remove(resp.Time);
                }

                _callbacks.Remove(resp.Time);
                return;
            }

            // On success only the callback entry is removed. An error handler under the same time
            // stays until Flush.
            if (_callbacks.ContainsKey(resp.Time))
            {
                _callbacks[resp.Time](resp.Data);
                _callbacks.Remove(resp.Time);
            }
            else
            {
                // A successful reply with no callback throws.
                throw new Exception("Recieve unhandled message");
            }
        }

        /// <summary>
        /// Logs every failure. For BadVersion, OtherGameStarted, BadToken and ReceiptInProcess it
        /// sets CanSave to false, closes any open dialog and shows a localized one. Other statuses
        /// are only logged.
        /// </summary>
        private static void CheckDefaultErrors(CmdResponse resp)
        {
            Debug.LogError("error in " + resp.Command + "  " + resp.Status);

            if (resp.Status == ResponseStatus.BadVersion)
            {
                UnitySharedLogic.Instance.CanSave = false;

                // The current dialog is destroyed first, so a new error replaces the dialog
                // already on screen.
                SimpleUI.YesNoDialog.YesNoDialog.DestroyCurrent();
                SimpleUI.YesNoDialog.YesNoDialog.Show(
                    GameLocalization.Localize("wrong_version_title"),
                    GameLocalization.Localize("wrong_version_description"),
                    GameLocalization.Localize("go_store"),
                    () => Application.OpenURL(GameLocalization.Localize("googleplay_url" + (!Constants.IsProVersion ? string.Empty : "_pro")))
                );
            }

            else if (resp.Status == ResponseStatus.OtherGameStarted)
            {
                UnitySharedLogic.Instance.CanSave = false;
                SimpleUI.YesNoDialog.YesNoDialog.DestroyCurrent();
                SimpleUI.YesNoDialog.YesNoDialog.Show(
                    GameLocalization.Localize("game_in_progress_title"),
                    GameLocalization.Localize("game_in_progress_description"),
                    GameLocalization.Localize("yes_button_key"),
                    () => Application.Quit()
                );
            }

            else if (resp.Status == ResponseStatus.BadToken)
            {
                UnitySharedLogic.Instance.CanSave = false;
                // The stored token is cleared before the full reload starts.
                TokenManager.Token = string.Empty;
                SimpleUI.YesNoDialog.YesNoDialog.DestroyCurrent();
                SimpleUI.YesNoDialog.YesNoDialog.Show(
                    GameLocalization.Localize("bad_token_title"),
                    GameLocalization.Localize("bad_token_description"),
                    GameLocalization.Localize("bad_token_confirmation"),
                    Core.SceneLoader.FullReload
                );
            }
            else if(resp.Status == ResponseStatus.ReceiptInProcess)
            {
                Debug.Log("goed to this inprocess");
                UnitySharedLogic.Instance.CanSave = false;
                SimpleUI.YesNoDialog.YesNoDialog.DestroyCurrent();
                SimpleUI.YesNoDialog.YesNoDialog.Show(
                    GameLocalization.Localize("server_save_modified_title"),
                    GameLocalization.Localize("server_save_modified_description"),
                    GameLocalization.Localize("yes_button_key"),
                    () => Application.Quit()
                );
            }
        }

        /// <summary>
        /// Fails every pending request: the callbacks are dropped, and each error handler is called
        /// with status 255 cast to ResponseStatus.
        /// </summary>
        public static void Flush()
        {
            _callbacks = new Dictionary<long, Action<byte[]>>();

            // The old dictionary is swapped out before the handlers run. A handler that registers
            // a new request then writes to the fresh dictionary, not the one being enumerated.
            var errorHandlers = _errorHandlers;
            _errorHandlers = new Dictionary<long, Action<ResponseStatus>>();

            foreach (var errorItem in errorHandlers)
            {
                errorItem.Value((ResponseStatus)255);
            }
        }

        public static void AddCallBack(long dataTime, Action<byte[]> callback)
        {
            // Dictionary.Add throws if a callback is already registered under the same time, so
            // two pending requests cannot share one time value.
            _callbacks.Add(dataTime, callback);
        }

        public static void AddErrorHandler(long dataTime, Action<ResponseStatus> callback)
        {
            _errorHandlers.Add(dataTime, callback);
        }
    }
}
