/*
 * Sends store purchases to a verification server over a socket and tracks each one until the
 * server rules on it. A purchase first waits in _writeQueue, and its encrypted register command
 * goes into _messageDataQueue. RequestVerification connects the socket, and the head command is
 * written whenever the socket reports it is available. A register reply assigns a payment id,
 * moves the purchase into _purchaseResultsDictionary and queues a verify command; a verify reply
 * clears, retries or reports the purchase and raises OnVerificationResult. Pending purchases are
 * saved to PlayerPrefs on changes and on disable, reloaded on enable, and three timers retry
 * connecting, queue processing and delayed payments.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GALMEZA.Billing.Verification
{
    public class BillingVerificator : MonoBehaviour, IVerificator
    {
        public event VerificationResultDelegate OnVerificationResult;

        public const StoreType ActiveStore = StoreType.GooglePlay;

        #region IVerificator Implementation

        public StoreType StoreType
        {
            get
            {
                return ActiveStore;
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Restores saved purchases before subscribing to socket events. Restored items without a
        /// payment id go back through WritePurchaseData, which only connects once Setup has
        /// supplied connection info.
        /// </summary>
        private void OnEnable()
        {
            DeserializeMessageQueue();

            _socketWrapper.OnDataReceived += OnDataReceivedHandler;
            _socketWrapper.OnSocketAvailable += OnSocketAvailableHandler;
			_socketWrapper.OnSocketRelease += OnSocketReleaseHandler;
        }

        /// <summary>
        /// Saves pending purchases and unsubscribes, so a disabled component keeps no socket
        /// handlers and its state carries over to the next OnEnable.
        /// </summary>
        private void OnDisable()
        {
            SerializeMessageQueue();

            _socketWrapper.OnDataReceived -= OnDataReceivedHandler;
            _socketWrapper.OnSocketAvailable -= OnSocketAvailableHandler;
			_socketWrapper.OnSocketRelease -= OnSocketReleaseHandler;
        }

        /// <summary>
        /// Добавление коммандного объекта в очередь обработки.
        /// </summary>
        /// <param name="data">Командный объект</param>
        public void AddCommand(PaymentNetData data)
        {
            // PaymentNetData compares by ID, so a command is dropped when one with the same ID (a
            // purchase token or a payment id as text) is already waiting; null is ignored.
            if (data != null && !_messageDataQueue.Contains(data))
            {
                _messageDataQueue.Enqueue(data);
            }
        }

        /// <summary>
        /// Запись данных о покупке в буфер.
        /// После записи происходит попытка верификации покупок.
        /// </summary>
        /// <param name="data">Данные покупки</param>
        public void WritePurchaseData(IPurchaseData data)
        {
            if (data == null)
            {
                Debug.Log("CAN'T WRITE EMPTY DATA!");
                return;
            }

            var existingData = _writeQueue.ToList();
            // A purchase counts as already buffered if the queue holds an equal object or any
            // entry with the same Token, so the same store receipt is not buffered twice.
            bool isExists = _writeQueue.Contains(data) || existingData.Find((d) => d.Token.Equals(data.Token)) != null;
            if (!isExists)
            {
                _writeQueue.Enqueue(data);

                // Only the head's command is built, so buffered purchases are registered one at a
                // time in queue order. With A at the head, adding B rebuilds A's command, which
                // AddCommand drops while A's is still waiting; B's command is built only after A
                // leaves the head.
                IPurchaseData package = _writeQueue.Peek();

                byte[] purchaseData = package.ToBytes(_applicationID);

                PaymentNetData packageData = new PaymentNetData(package.Token, purchaseData);

                AddCommand(packageData);

                Debug.Log("###### [BillingManager] -> WritePurchaseData messageQueue length : " + _messageDataQueue.Count);

                // Saved right away so a newly buffered purchase is kept if the app closes before
                // the server replies.
                SerializeMessageQueue();

                RequestVerification();
            }
        }

        /// <summary>
        /// Настройка верификатора.
        /// </summary>
        /// <param name="applicationID">ID приложения</param>
        /// <param name="timersConfig">Настройки каждого таймера</param>
        /// <param name="info">Информация для подключения</param>
        public void Setup(byte applicationID, VerificationTimers timersConfig, ConnectionInfo info)
        {
            // The config must be stored before SetupTimers runs, because SetupTimers reads
            // FirstMinuteVerifyTime for the delayed-payment period.
            _timersConfig = timersConfig;

            _connectionInfo = info;

            _applicationID = applicationID;

            _socketWrapper.Setup(info);

            SetupTimers();

            // Standart reconnection after user restarted the game
            if (_socketWrapper.IsBusy)
            {
                _socketWrapper.CloseSocket();
            }
        }

        /// <summary>
        /// Stops timers from an earlier Setup before replacing them, so repeated Setup calls leave
        /// no old coroutines firing. The reconnection timer is one-shot and is started only by
        /// RequestVerification; the command and delayed-payment timers repeat and start here.
        /// </summary>
        private void SetupTimers()
        {
            if (_reconnectionTimer != null)
            {
                _reconnectionTimer.Stop();
            }

            if (_cmdTimer != null)
            {
                _cmdTimer.Stop();
            }

            if (_delayedPaymentsTimer != null)
            {
                _delayedPaymentsTimer.Stop();
            }

            _reconnectionTimer = new BasicTimer(this, OnReconnectTimer, false, CHECK_RECONNECT_TIME);

            _cmdTimer = new BasicTimer(this, OnCMDCheckTimer, true, CHECK_MESSAGE_QUEUE_TIME);

            _delayedPaymentsTimer = new BasicTimer(this, OnDelayedPaymentsTimer, true, _timersConfig.FirstMinuteVerifyTime);

            _cmdTimer.Run();

            _delayedPaymentsTimer.Run();
        }

        /// <summary>
        /// Начать верификацию покупок.
        /// </summary>
        private void RequestVerification()
        {
            // Connects only when the socket is idle, a command is waiting and Setup has run.
            // Before Setup, _connectionInfo is null, so this returns without touching
            // _reconnectionTimer, which Setup creates.
            if (!_socketWrapper.IsBusy && _messageDataQueue != null && _messageDataQueue.Count > 0 && _connectionInfo != null)
            {
                _reconnectionTimer.Run();

                _socketWrapper.Connect();
            }
        }

        private void Update()
        {
            _socketWrapper.Update();
        }
        #endregion

        #region Socket callbacks
        private void OnSocketReleaseHandler()
        {
        }

        /// <summary>
        /// Writes the head command but leaves it queued; it is removed only when a reply arrives,
        /// so if no reply comes, the next time the socket reports it is available the same command
        /// is written again.
        /// </summary>
        private void OnSocketAvailableHandler()
        {
            if (_messageDataQueue != null && _messageDataQueue.Count > 0)
            {
                PaymentNetData paymentData = _messageDataQueue.Peek();

                if (paymentData != null)
                {
                    _socketWrapper.Write(paymentData.CommandData);
                }
            }
        }

        /// <summary>
        /// Any reply stops the reconnection timer and removes the head command, taking the reply as
        /// the answer to it. Codes other than the two handled ones are dropped after that.
        /// </summary>
        private void OnDataReceivedHandler(byte[] answerDataBytes)
        {
            _reconnectionTimer.Stop();

            _messageDataQueue.Dequeue();

            if (answerDataBytes != null)
            {
                // Byte 0 of every reply is the response code.
                byte commandCode = answerDataBytes[0];

                Debug.Log("###### [BillingManager] -> SendPaymentRequest commandCode : " + commandCode);

                switch (commandCode)
                {
                    case (byte)RESPONSE_COMMAND.SINGLE_REGISTER:
                        {
                            // The payment id is read starting at byte 1.
                            long paymentId = ConversionRules.GetLongFromBytes(answerDataBytes, 1);

                            Debug.Log("###### [BillingManager] -> SendPaymentRequest paymentId : " + paymentId);

                            OnServerRegisterTransactionCallback(paymentId);
                        }
                        break;
                    case (byte)RESPONSE_COMMAND.VERIFY_PAYMENT:
                        {
                            // Verify replies carry the status at byte 1 and the payment id from
                            // byte 2.
                            byte purchaseStatus = answerDataBytes[1];

                            long paymentId = ConversionRules.GetLongFromBytes(answerDataBytes, 2);

                            Debug.Log("###### [BillingManager] -> SendPaymentRequest purchaseStatus : " + purchaseStatus);

                            OnServerVerificationResultCallback(paymentId, purchaseStatus);
                        }
                        break;
                }
            }
        }
        #endregion

        #region Verification Methods
        /// <summary>
        /// Queues a verification for every payment still awaiting a result, always with the product
        /// command code, never the subscription one.
        /// </summary>
        public void VerifyProducts()
        {
            foreach (long paymentID in _purchaseResultsDictionary.Keys)
            {
                VerifyProduct(paymentID, false);
            }
        }

        /// <summary>
        /// Builds a frame of one command byte followed by the payment id bytes and encrypts it. The
        /// frame is queued under the id's decimal text, so a second request for a pending id is
        /// dropped, and then a connection is attempted.
        /// </summary>
        public void VerifyProduct(long paymentId, bool isSubscription)
        {
            Debug.Log("###### [BillingManager] -> VerifyProduct paymentId : " + paymentId);

            int length = sizeof(byte);
            byte[] paymentBytes = ConversionRules.LongToBytes(paymentId);
            length += paymentBytes.Length;

            byte[] verifyData = null;
            // The stream's capacity is the exact frame size, so GetBuffer returns an array holding
            // just the written bytes.
            using (MemoryStream ms = new MemoryStream(length))
            {
                byte commandCode = isSubscription ?
                    (byte)REQUEST_COMMAND.VERIFY_SUBSCRIPTION : (byte)REQUEST_COMMAND.VERIFY_PRODUCT;

                ms.WriteByte(commandCode);

                ms.Write(paymentBytes, 0, paymentBytes.Length);

                byte[] buffer = ms.GetBuffer();

                verifyData = Utils.EncryptCommand(buffer);
            }

            if (verifyData != null)
            {
                PaymentNetData payment = new PaymentNetData(paymentId.ToString(), verifyData);
                AddCommand(payment);
            }

            RequestVerification();
        }

        /// <summary>
        /// Register replies are matched to purchases by order: the head of _writeQueue is taken as
        /// this reply's purchase, so _writeQueue and the register commands must stay in the same
        /// order. A negative id sends the purchase back through WritePurchaseData to be registered
        /// again. Otherwise the id is stored on the purchase and a verification is queued, with the
        /// subscription code for subscription purchases.
        /// </summary>
        private void OnServerRegisterTransactionCallback(long paymentID)
        {
            IPurchaseData purchaseData = _writeQueue.Dequeue();

            if (paymentID < 0)
            {
                WritePurchaseData(purchaseData);
            }
            else
            {
                purchaseData.PaymentID = paymentID;

                if (!_purchaseResultsDictionary.ContainsKey(paymentID))
                {
                    _purchaseResultsDictionary.Add(paymentID, purchaseData);
                }

                VerifyProduct(paymentID, purchaseData.Type == PurchaseType.Subscription);
            }
        }

        /// <summary>
        /// The purchase stays null if the id is not pending. The event call runs for every status,
        /// including values outside the three handled, but RaiseOnVerificationResult skips it when
        /// the purchase is null.
        /// </summary>
        private void OnServerVerificationResultCallback(long paymentID, byte purchaseStatus)
        {
            IPurchaseData purchaseData = null;
            
            if (_purchaseResultsDictionary.ContainsKey(paymentID))
            {
                purchaseData = _purchaseResultsDictionary[paymentID];
            }

            switch (purchaseStatus)
            {
                case (byte)VerificationResult.Error: VerificationError(paymentID); break;

                case (byte)VerificationResult.TryAgain: VerificationTryAgain(paymentID, purchaseData); break;

                case (byte)VerificationResult.Success: VerificationSuccess(paymentID, purchaseData); break;
            }

            RaiseOnVerificationResult((VerificationResult)purchaseStatus, purchaseData);
        }

        /// <summary>
        /// Finishing a payment drops it from the retry list and the pending map and saves, so the
        /// delayed timer does not re-verify it and it is not restored at the next start.
        /// </summary>
        private void VerificationSuccess(long paymentID, IPurchaseData purchaseData)
        {
            _delayedPaymentIdList.Remove(paymentID);

            _purchaseResultsDictionary.Remove(paymentID);

            SerializeMessageQueue();
        }

        /// <summary>
        /// TryAgain keeps the payment in the pending map and adds its id once to the list the
        /// delayed-payment timer re-verifies.
        /// </summary>
        private void VerificationTryAgain(long paymentID, IPurchaseData purchaseData)
        {
            if (!_delayedPaymentIdList.Contains(paymentID))
            {
                _delayedPaymentIdList.Add(paymentID);
            }
        }

        /// <summary>
        /// An error ends tracking the same way a success does; only the log and the status passed
        /// to the event differ.
        /// </summary>
        private void VerificationError(long paymentID)
        {
            Debug.LogError("###### Verify error payment id : " + paymentID);

            VerificationSuccess(paymentID, null);
        }
        #endregion

        #region Queue Serialize/Deserialize
        private void SerializeMessageQueue()
        {
            // The snapshot holds both purchases still waiting for a payment id and those waiting
            // for a verdict; DeserializeMessageQueue tells them apart by PaymentID.
            List<IPurchaseData> buffer = new List<IPurchaseData>(_writeQueue);

            foreach(var item in _purchaseResultsDictionary.Values)
            {
                buffer.Add(item);
            }

            BillingVerificatorSnapshot snapshot = new BillingVerificatorSnapshot(buffer);

            if (snapshot != null)
            {
                try
                {
                    string snapshotData = snapshot.SerializeToString();

                    PlayerPrefs.SetString(MESSAGE_KEY, snapshotData);
                }
                catch (Exception e)
                {
                    Debug.LogError("ERROR WITH SAVING:" + e.Message);
                }
            }
        }

        private void DeserializeMessageQueue()
        {
            BillingVerificatorSnapshot snapshot = BillingVerificatorSnapshot.From(PlayerPrefs.GetString(MESSAGE_KEY));

            foreach (VerificationData item in snapshot.Data)
            {
                // Entries with a positive id not yet in the map were already registered, so they
                // return to the pending map and the retry list for the delayed timer to re-verify.
                // All others, including a repeated id, are re-buffered through WritePurchaseData
                // for registration.
                if (item.PaymentID > 0 && !_purchaseResultsDictionary.ContainsKey(item.PaymentID))
                {
                    _purchaseResultsDictionary.Add(item.PaymentID, item as IPurchaseData);

                    if (!_delayedPaymentIdList.Contains(item.PaymentID))
                    {
                        _delayedPaymentIdList.Add(item.PaymentID);
                    }
                }
                else
                {
                    WritePurchaseData(item as IPurchaseData);
                }
            }
        }
        #endregion

        #region Timer Callbackts
        /// <summary>
        /// Takes the head purchase and passes it to WritePurchaseData. Because it has just left the
        /// queue, the duplicate check passes and it is re-enqueued at the tail. Example: [A, B]
        /// becomes [B, A], and B's register command is queued unless already waiting.
        /// </summary>
        private void OnCMDCheckTimer(Timer timer)
        {
            if (_writeQueue != null && _writeQueue.Count > 0)
            {
                WritePurchaseData(_writeQueue.Dequeue());
            }

            RequestVerification();
        }

        /// <summary>
        /// Runs once after a connection attempt got no reply. A still-busy socket is closed first,
        /// because RequestVerification needs an idle socket before it reconnects.
        /// </summary>
        private void OnReconnectTimer(Timer timer)
        {
            if (_socketWrapper.IsBusy)
            {
                _socketWrapper.CloseSocket();
            }

            RequestVerification();
        }

        /// <summary>
        /// Sends a product verification again for each payment the server asked to retry.
        /// </summary>
        private void OnDelayedPaymentsTimer(Timer timer)
        {
            foreach(long paymentID in _delayedPaymentIdList)
            {
                VerifyProduct(paymentID, false);
            }
        }
        #endregion

        #region Raise Events
        /// <summary>
        /// Skips the event when the purchase is unknown or nobody has subscribed, so handlers
        /// always get non-null data.
        /// </summary>
        public void RaiseOnVerificationResult(VerificationResult result, IPurchaseData data)
        {
            if(data != null && OnVerificationResult != null)
            {
                OnVerificationResult(result, data);
            }
        }
        #endregion

        #region Variables And Constants
        // ---------------------------------------------------------------

        private const float CHECK_RECONNECT_TIME = 5;
		
        private const float CHECK_MESSAGE_QUEUE_TIME = 1.5f;

        /// <summary>
        /// PlayerPrefs key under which the pending purchases are stored as XML text.
        /// </summary>
        private const string MESSAGE_KEY = "BillingMessageQueue";
        /// <summary>
        /// Null until Setup; RequestVerification refuses to connect while it is null.
        /// </summary>
        private ConnectionInfo _connectionInfo;
        // ---------------------------------------------------------------

        private Timer _reconnectionTimer;

        private Timer _cmdTimer;

        private Timer _delayedPaymentsTimer;
        //---------------------------------------------------------------

        private List<Int64> _delayedPaymentIdList = new List<Int64>();

        // Буфер покупок
        private Queue<IPurchaseData> _writeQueue = new Queue<IPurchaseData>();

        /// <summary>
        /// Default intervals until Setup replaces them; the third value, 60, is the delayed-payment
        /// period SetupTimers uses.
        /// </summary>
        private VerificationTimers _timersConfig = new VerificationTimers(1f, 10 * 60, 60);

        /// <summary>
        /// Encrypted commands waiting to be sent; the head is written on connect and removed when
        /// any reply arrives. The 10 is only the initial capacity.
        /// </summary>
        private Queue<PaymentNetData> _messageDataQueue = new Queue<PaymentNetData>(10);

        private const byte DEFAULT_APPLICATION_ID = 3;
        /// <summary>
        /// Written into every register command; Setup overwrites it.
        /// </summary>
        private byte _applicationID = DEFAULT_APPLICATION_ID;

        // словарь покупок, которые еще не придет ответ от сервера о результате верификации
        private Dictionary<Int64, IPurchaseData> _purchaseResultsDictionary = new Dictionary<long, IPurchaseData>();

        private BillingSocketWrapper _socketWrapper = new BillingSocketWrapper();
        #endregion
    }

    /// <summary>
    /// COMMANDS FROM CLIENT
    /// </summary>
    public enum REQUEST_COMMAND : byte
    {
        VERIFY_PRODUCT = 2,

        VERIFY_SUBSCRIPTION = 4,
    }

    /// <summary>
    /// COMMANDS FROM SERVER
    /// </summary>
    public enum RESPONSE_COMMAND : byte
    {
        SINGLE_REGISTER = 1,

        /// <summary>
        /// Takes the next value after SINGLE_REGISTER, which is 2.
        /// </summary>
        VERIFY_PAYMENT,
    }
}
