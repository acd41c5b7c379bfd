using System;
using System.Collections;
using System.Collections.Generic;
using LiteNetLib;
using Networking;
using SharedLogic.ConcreteSharedLogic;
using Newtonsoft.Json;
using UnityEngine;
using Debug = UnityEngine.Debug;
using System.IO;
using System.Text;
using BsDiff;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using Core;
using SharedLogic;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SharedLogic.Core;
using SharedLogic.Extensions;
using SharedLogic.SharedLogic.src.Core;
using SimpleUI;
using SimpleUI.YesNoDialog;

namespace ConcreteSharedLogic.src
{
    /// <summary>
    /// Тут то,как работает связвка между кодом , часть мультиплеера 
    /// </summary>
    public class UnitySharedLogic : SingletonMonoBehaviour<UnitySharedLogic>
    {
        private string _serverConfigPath = "serverConfigProd.json";
        
        public static bool UseLocalState = true;

        public System.Action OnSlInitialized = () => { };

        /// <summary>
        /// Через сколько секунд без интернета начинать показывать об этом пользователю
        /// Если меньше нуля то пользователь никогда не узнает о потере интернета
        /// Рекомендуемое значение - 4 
        /// </summary>
        public static int TimeToShowWarningWirhoutInternet = 20;

        /// <summary>
        /// Порог времени без интернета, в секундах
        /// </summary>
        public static int TimeToRestartWithoutInternet = 30;

        private float _timer = 1f;

        public bool CanSave = true;

        //путь , куда мы сохраняем локальные сейвы
        private static string SavePath;

        //Абсолютно вся логика игры, перенесена в класс ShredLogic
        //Важное отличие от обычной игры - ей не обязательно нужен Monobehaviour, она абсолютно независима от Unity,
        //Что позволяет в любой момент легко переделать клиент на другую технологию , к примеру перейти на Godot Engine
        //Также дополнительно SharedLogic доступен для запуски внутри отдельно взятого сервера
        public SharedLogicCore SharedLogic;

        //Флаг инициализации , когда true , UI окно может быть показыванно
        public bool IsInitialized;

        //Модуль работы с сетевыми технологиями
        private NetworkManager _network;

        //Текстовое состояние интернета, используется в NetworkButton
        public string InfoStatus;

        public const string IsSocialConnected = "UsingSocialFlag";
        private bool _serverConfigSetted;

        /// <summary>
        /// Reads and checks the delta file on every access. Returns null when the file is missing,
        /// cannot be deserialized or its OwnHash differs from the hash of Data.
        /// </summary>
        private SaveDeltaStruct SaveDelta
        {
            get
            {
                if (!File.Exists(_saveDeltaPath))
                {
                    return null;
                }
                SaveDeltaStruct delta = null;
                try
                {
                    delta = System.IO.File.ReadAllBytes(_saveDeltaPath).Deserialize<SaveDeltaStruct>();
                    var hash = HashHelper.ComputeHash(delta.Data);
                    if (delta.OwnHash != hash)
                    {
                        throw new Exception("Save delta was modifed");
                    }

                    return delta;
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                    return null;
                }
            }
        }

        protected override void OnAwake()
        {
            //Костыль, для правильной работы аптимизации в определённых ExceptionScene
            Time.timeScale = 1;
            // Forced to true on every Awake, so the network branch below is skipped and the state
            // is loaded from save.bin.
            UseLocalState = true;
            if (!UseLocalState)
            {
                SimpleUI.StatusesShower.Instance.Init(this);
                try
                {
                    _network = new NetworkManager();
                }
                catch (Exception e)
                {
                    Debug.LogError("Failed to initialize network");
                    // A large value puts the offline timer past both the warning and the restart
                    // thresholds at once.
                    WithoutInternetTime = 1000f;
                }
            }
            else
            {
                IsInitialized = true;
                InitializeLocal();
            }
        }

        public void StopNetwork()
        {
            if (UseLocalState)
                return;
        }

        private IEnumerator Start()
        {
            // Saving is switched off before the dialog is shown, so the detected state is not
            // written; the only button quits the game.
            CryptoData.OnCheatDetect = () =>
            {
                CanSave = false;
                YesNoDialog.Show(GameLocalization.Localize("cheater_title"),
                            GameLocalization.Localize("cheater_description"),
                            GameLocalization.Localize("cheater_button"),
                            delegate ()
                            {
                                Application.Quit();
                            });
            };
            // The delta path is set here in Start, after Awake; SaveDelta, CreateNewDelta and
            // DeleteCurrDelta depend on it.
            _saveDeltaPath = Path.Combine(Application.persistentDataPath, "localData.d");
            if (!UseLocalState)
            {
                if (_network != null)
                {
                    IsInitialized = false;

                    //По идее может и не успеть
                    SetServerIpAndPort();
                    _network.Init();

                    //Ждём пока не подключимся к серверу
                    while (_network.GetConnectionState() != ConnectionState.Connected)
                    {
                        InfoStatus = string.Empty;
                        yield return null;
                    }


                    Debug.Log("Server Connected ");
                    //Синхронизируем игровое время
                    //Синхранизация необходима , чтобы процессы протекали зависимо от реального игрового времени,
                    //А не локального на клиенте, паралельно идёт синхронизация системного времени устройства с сервером
                    //Таким образом,даже если , игрок изменит системное время,наше игровое почти никак не изменится
                    SendSynchTime(false);
                    InitializeWithSave(null);
                }
            }
        }

        private void SetServerIpAndPort()
        {
            // Expects a JSON object with string keys "ip" and "port". A missing key throws
            // KeyNotFoundException, and a port that is not numeric makes int.Parse throw.
            Dictionary<string, string> config = JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(Application.persistentDataPath + "/" + _serverConfigPath));
            NetworkManager.ServerIp = config["ip"];
            NetworkManager.ServerPort = int.Parse(config["port"]);
            _serverConfigSetted = true;
        }

        private void TryConnectGP()
        {
        }
        public ConnectionState GetConnectionState()
        {
            // A null network manager is reported as Disconnected.
            return _network?.GetConnectionState() ?? ConnectionState.Disconnected;
        }

        private bool _needUpdate;

        //Время без интернета, после которого показывать , что нет интернета
        public float WithoutInternetTime;

        /// <summary>
        /// Таймер отвечает за сохранения, по умолчанию save тригерится при паузе игры,
        /// но когда мы заходим в блок базы - пауза не происходит,
        /// и прогресс не сохраняется ,что может приводить к дюпу
        /// </summary>
        public float SaveTimer;

        private int _lastSendedHash;

        private byte[] _lastSendedData;

        private bool _saveInProgress;

        private string _saveDeltaPath;

        private void Update ()
        {
            if (UseLocalState)
                return;
            //Устойчивость к спама
            _needUpdate = !_needUpdate;

            //Если есть интернет
            if (_needUpdate)
            {
                if (GetConnectionState() != ConnectionState.Disconnected && _network != null)
                    _network.PollEvents();
            }

            //Если интернет не подключен
            if (_network == null)
            {
                WithoutInternetTime = 0;
                return;
            }

            if (_network.GetConnectionState() != ConnectionState.Connected)
            {
                WithoutInternetTime += Time.deltaTime;
            }
            else
            {
                Time.timeScale = 1;
                WithoutInternetTime = 0;
            }
        }
        
        /// <summary>
        /// Запуск синхронизации игрового времени
        /// </summary>
        private void SendSynchTime(bool fullReloadIfFail)
        {
            Debug.Log("Syncing time");
            InfoStatus = "同步时间";
            //После синхронизации - мы запсукаем загрузку сейва, с этого собственно и начинается сама игра
            SynchRequestHandler(null,0,fullReloadIfFail);
        }

        //Обработка ответа сервера, после синхранизации времени
        private void SynchRequestHandler(byte[] data, long time,bool fullReloadIfFail)
        {
            SynchTime(data, time);
        }

        //После того как игровое время было собственно синхронизировано - мы продолжаем уже обрабатывать сейв
        private void SynchTime(byte[] data,long time)
        {
            // SharedTime is always fed this fixed time and the bundled "filesdata" asset, whatever
            // arguments were passed in.
            time = 112103752;
            data = Resources.Load<TextAsset>("filesdata").bytes;
            Debug.Log("Time synced");
            SharedTime.SyncTime(data, time);
            Debug.Log("Network Registration");
            InfoStatus = string.Empty;
            //Смотрим, есть ли локальный токен
            if (String.IsNullOrEmpty(TokenManager.Token))
            {
                //Если его нет - значит игрок новый, нужно его зарегистрировать
                RegisterAndLoad(RecreateToken);
            }
            else
            {
                //Если есть , то просто качаем с сервера  сейв 
                RegisterAndLoad(InitializeWithSave);
            }
        }

        private void RecreateToken(byte[] data)
        {
            RegisterAndLoad(InitializeWithSave);
        }

        /// <summary>
        /// Saving stays off from here until InitializeWithSave succeeds and sets CanSave back to
        /// true.
        /// </summary>
        private void RegisterAndLoad(Action<byte[]> callback)
        {
            Debug.Log("StartRegistration");
            CanSave = false;
            //Теперь так
            var deviceid = SystemInfo.deviceUniqueIdentifier;
            
            Debug.Log($"Registration done , loading save");
            TokenManager.Token = Encoding.UTF8.GetString(new byte[] {});
            var request = new CmdRequest();
            request.Init(CommandsCodes.LoadData, TokenManager.Token, 5, null);
            // An empty array makes CheckHash pass it straight to the callback, which then starts a
            // fresh state.
            CheckHash(new byte[] { }, callback);
            
        }

        /// <summary>
        /// Инициализация локального сейва
        /// </summary>
        private void InitializeLocal()   
        {
            
            // With no save file, null input makes CreateNewSharedLogic build a default state.
            SavePath = Path.Combine(Application.persistentDataPath, "save.bin");
            if (File.Exists(SavePath))
            {
                SharedLogic = File.ReadAllBytes(SavePath).CreateNewSharedLogic();
            }
            else
            {
                SharedLogic = ((byte[]) null).CreateNewSharedLogic();
            }
        }
        /// <summary>
        /// Сохраняем локальный сейв
        /// </summary>
        public void SaveLocal()
        {
            if (SharedLogic == null)
                return;
            // The serialized state has to be refreshed before SerializedState is read, or the file
            // gets the previous snapshot.
            SharedLogic.UpdateSerializedState();
            File.WriteAllBytes(SavePath, SharedLogic.SerializedState);
        }

        public static string GetSavePath()
        {
            return Path.Combine(Application.persistentDataPath, "save.bin");
        }

        public static void PrintSavePath()
        {
            
            SavePath = Path.Combine(Application.persistentDataPath, "save.bin");
            Debug.Log(SavePath);
        }
        public static void PrintToken()
        {
            Debug.Log(TokenManager.Token);
        }
        
        //Удаление локальных сейвов
        public static void DeleteLocalSave()
        {
            
            SavePath = Path.Combine(Application.persistentDataPath, "save.bin");
            Debug.Log(SavePath);
            if (File.Exists(SavePath))
            {
                File.Delete(SavePath);
            }
        }
        

        /// <summary>
        /// Более аккуратный способ сохранить сейв, чем при выходе из программы
        /// Сохранения также тригерятся на разных важных действиях, типо покупки арены 
        /// Это необходимо на тот случай если что то пошло не так при сохранении при паузе
        /// </summary>
        [ContextMenu("Save")]
        public void Save()
        {
            
            // In local mode the file is written only while CanSave is true.
            if (UseLocalState)
            {
                if (CanSave)
                    SaveLocal();
                return;
            }

            if (!CanSave) return;
            if (IsInitialized)
            {
                //Перевод состояния логики в бинари стейт
                SharedLogic.UpdateSerializedState();
            }

            //Одновременно может данные отсылаться только в один поток
            if (_saveInProgress)
            { 
                return;
            }
            
            //Если не можем отправить сейв - уведомляем об этом
            if (_network == null || _network.GetConnectionState() != ConnectionState.Connected
                || !IsInitialized)
            {
                Debug.LogWarning("Try to save without internet");
                return;
            }
            
            //Создаём команду сохранения, она содержит в себе айди пользователя
            var request = new CmdRequest();
            request.Init(CommandsCodes.SaveData, TokenManager.Token, 5, SharedLogic.SerialisedUserData);
            //Если есть изменения в контенте , в отличии от прошлого сохранения
            //Регестрируем сейв
            if (SharedLogic.SerializesHash != _lastSendedHash)
            {
                Debug.Log("Sending save, length is " + SharedLogic.SerializedState.Length);
                //Загружаем его и воркаемся с ответом
                var saveToSend = SharedLogic.SerializedState;
                _saveInProgress = true;
                var hash = SharedLogic.SerializesHash;
                _network.Send(request,
                    a =>
                    {
                        //Успешное сохранение - регистрирует то сохранение успешным
                        _lastSendedData = saveToSend;
                        _lastSendedHash = hash;
                        _saveInProgress = false;
                        
                        Debug.Log(("Save done"));
                    },
                    a =>
                    {
                        //Неуспешное сейв означает проблемы с подключением
                         _saveInProgress = false;
                    }
                    
                    );
                return;
                }
                
            Debug.Log("not need to send save nothing change..");
        }
        
        /// <summary>
        /// Способ создания дельта сейвов
        /// </summary>
        void CreateNewDelta(byte[] _lastSendedData, byte[] serialisedState)
        {

            var delta = new SaveDeltaStruct();
            MemoryStream stream = new MemoryStream();
            try
            {
                BinaryPatchUtility.Create(_lastSendedData, serialisedState, stream);
                byte[] res = stream.ToArray();
                
                delta.OwnHash = res.ComputeHash();
                delta.HashAppliedTo = _lastSendedData.ComputeHash();
                delta.Data = res;
                using (var writeStream = new FileStream(_saveDeltaPath, FileMode.OpenOrCreate))
                {
                    delta.SerializeUnsafeToStream<SaveDeltaStruct>(writeStream);
                }
            }
            catch (Exception e)
            {
                Debug.LogError("Failed to create locla patch to save " + e);
            }
        }

        private void DeleteCurrDelta()
        {
            if (File.Exists(_saveDeltaPath))
                File.Delete(_saveDeltaPath);
        }
        
        //Мы получили сейво с сервера, теперь её нужно обработать, что скорее всего ведёт к исключениям
        private void InitializeWithSave(byte[] data)
        {
            InfoStatus = "保存初始化游戏";
            _lastSendedData = data;

            var save = data;
            
            var saveDelta = SaveDelta;
            Debug.Log($"sdelta {saveDelta == null} false");
            //Если все хорошо - просто качаем, сейв - и никаких сайдэффектов, на иннициализации SharedLogic
            //Однако Сейво может оказаться поврежденным или устаревшим - что требует работы уже с исключениями
            //Поэтому данный код необходимо завернуть в TR , с обработкой проблем , связанных с загрузкой сейва
            try
            {
                // Null or empty server data starts a new default state.
                SharedLogic = save == null || save.Length == 0 ? ((byte[])null).CreateNewSharedLogic() : save.CreateNewSharedLogic();
            }
            catch (Exception exception)
            {
                // The status line shows only the first 10 characters of the exception text.
                InfoStatus = "初始化失败" +  exception.ToString().Substring(0, 10);
                //Проблемы, связанные с устаревшей версией клиента или типо того, требуют обновить клиент
                
                if (exception is DeprecatedClientExcepton)
                {
                    string storeKey = "googleplay_url";
                    
                    // The pro build reads its store link from the "_pro" localization key.
                    if (Constants.IsProVersion) storeKey += "_pro";
                    
                    var googleUrl = GameLocalization.Localize(storeKey);
                    YesNoDialog.Show(GameLocalization.Localize("deprecated_cient_title"),
                                GameLocalization.Localize("deprecated_cient_description"),
                                GameLocalization.Localize("go_store"),
                                delegate ()
                                {
                                    Application.OpenURL(googleUrl);
                                });
                }
                // Saving is switched off and the network dropped, so a state that failed to load
                // is never uploaded. The exception is rethrown after the dialogs are queued.
                CanSave = false;
                _network = null;
                YesNoDialog.Show(GameLocalization.Localize("ERROR"),
                            exception.ToString(),
                            GameLocalization.Localize("Quit"),
                            delegate ()
                            {
                                Application.Quit();
                            });
                Debug.LogException(exception);
                throw;
            }

            // IsInitialized is set before OnSlInitialized, so subscribers see a ready state;
            // saving is allowed only after that.
            IsInitialized = true;
            OnSlInitialized();
            CanSave = true;
        }

        /// <summary>
        /// Удаление сохранения
        /// </summary>
        [ContextMenu("DeleteSave")]
        public void DeleteSave()
        {
            
            Debug.Log("Deleting save");
            // In local mode the file is deleted without asking, and then the scene is reloaded
            // from scratch.
            if (UseLocalState)
            {
                DeleteLocalSave();
                SceneLoader.FullReload();
                return;
            }
            
            
            if (GetConnectionState() == ConnectionState.Connected)
                YesNoDialog.Show(GameLocalization.Localize("delete_save_title"),
                            GameLocalization.Localize("delete_save_description"),
                            GameLocalization.Localize("yes_button_key"),
                            delegate ()
                            {
                                // Saving stays off while the dialog is open. The token and delta
                                // are cleared only after the server accepts the empty state.
                                CanSave = false;
                                //Подтверждено
                                //Сохраняем пустой сейв
                                var request = new CmdRequest();                     //Создаём команду
                                var emptyLogic = ((byte[])null).CreateNewSharedLogic();             //Создаём новую версию SL
                                emptyLogic.UpdateSerializedState();                             //Перевожим состояние в бинари
                                request.Init(CommandsCodes.SaveData, TokenManager.Token, 5, emptyLogic.SerialisedUserData);  //Инит
                                _network.Send(request,
                                    a =>
                                    {
                                        TokenManager.Reset();                   // Вычищаем текущий токек
                                        DeleteCurrDelta();
                                        Application.Quit();                     // Убиваем приложение
                                    });
                            },

                            GameLocalization.Localize("no_button_key"),
                            delegate ()
                            {
                                // Declining turns saving back on.
                                CanSave = true;
                                //Отказ - Resume
                            });
        }

        /// <summary>
        /// Empty input goes straight to the callback. A hash mismatch or a deserialization error
        /// shows a dialog that quits the game, and then the callback is not called.
        /// </summary>
        private void CheckHash(byte[] bytes, Action<byte[]> callback)
        {
            Debug.Log($"check hash for data of lenght {bytes.Length}");
            if (bytes.Length == 0)
            {
                callback(bytes);
                return;
            }
            try
            {
                var save = UserSaveDataFromBytes(bytes);
                var hash = save.DataByteArray.ComputeHash();
                if (hash != save.DataHash)
                {
                    ShowServerInteractionError();
                    Debug.Log("Server load data hash check failed : bad hash");
                }
                else
                {
                    callback(save.DataByteArray);
                }
            }
            catch (Exception ex)
            {
                ShowServerInteractionError(ex);
                Debug.Log("Server load data hash check failed : " + ex.Message);
            }
        }

        private static void ShowServerInteractionError(Exception ex = null)
        {
            // The exception message is added to the localization key itself, not to the translated
            // text.
            YesNoDialog.Show(GameLocalization.Localize("server_interaction_error_title"),
                        GameLocalization.Localize("server_interaction_error_description" + (ex != null ? Environment.NewLine + ex.Message : String.Empty)),
                        GameLocalization.Localize("ok_key"),
                        delegate ()
                        {
                            Application.Quit();
                        });
        }

        public static StructSaveData UserSaveDataFromBytes(byte[] data)
        {
            return data.Deserialize<StructSaveData>();
        }

        public void ProceedSocialConnection()
        {
            if (UseLocalState) return;
            Debug.Log("Procceding social conntection in sl");
            //Сначала выключаем возможность сохранения, во избежания двойково сохранения одного и того же
            CanSave = false;
            //Перерегестрируем игрока, с уникальным id
            //Однако внутрении токен при этом остаётся без изменения
            RegisterAndLoad(CompareVersions);
        }
        
        private void CompareVersions(byte[] loadedData)
        {
            Debug.Log("Comparing versions");
            // Empty server data means there is nothing to compare, so saving resumes at once.
            // Otherwise CanSave stays false here.
            if (loadedData.Length == 0)
            {
                CanSave = true;
                return;
            }
            //Дырка в бусоголовке, наверное... чем более аккуратный подход ...
            var otherSl = ((byte[])loadedData).CreateNewSharedLogic();
            var otherLvl = otherSl.Get<ExperienceModule>().GetLvl();
            var currentLvl = SharedLogic.Get<ExperienceModule>().GetLvl();
            SaveDifferenceGP.ShowInformation(SharedLogic, otherSl, true);
            return;
        }
        
        public void ProceedSocialSignOut()
        {
            if (UseLocalState) return;
            Debug.Log("Procceding social conntection sing out");
            //Сначала выключаем возможность сохранения, во избежания двойково сохранения одного и того же
            CanSave = false;
            //Перерегестрируем игрока, с уникальным id
            //Однако внутрении токен при этом остаётся без изменения
            RegisterAndLoad(CompareVersionsSignOut);
        }
        
        /// <summary>
        /// Same as CompareVersions, but passes false so ShowInformation handles it as a sign-out.
        /// </summary>
        private void CompareVersionsSignOut(byte[] loadedData)
        {
            Debug.Log("Comparing versions");
            if (loadedData.Length == 0)
            {
                CanSave = true;
                return;
            }
            //Дырка в бусоголовке, наверное... чем более аккуратный подход ...
            var otherSl = ((byte[])loadedData).CreateNewSharedLogic();
            var otherLvl = otherSl.Get<ExperienceModule>().GetLvl();
            var currentLvl = SharedLogic.Get<ExperienceModule>().GetLvl();
            SaveDifferenceGP.ShowInformation(SharedLogic, otherSl, false);
            return;
        }

        private void OnApplicationPause(bool pause)
        {
            // Only pausing triggers a save; resuming does nothing.
            if (pause)
                Save();
        }

        private void OnApplicationQuit()
        {
            //!!! Но это не гарантированная работа !!!
            Save();
        }
    }
}
