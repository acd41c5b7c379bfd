/*
 * Keeps a short byte sequence scattered at random positions inside a larger Data buffer. Order
 * records where each byte went, _map marks occupied positions one bit each, and Hash is a hash of
 * Data. Create picks the positions and Get reads the bytes back through Order. Reads and checked
 * writes first compare Hash with a fresh hash of Data; a mismatch raises OnCheatDetect and throws.
 * Only Data, Order and Hash are serialized.
 */
using System;
using MessagePack;
using SharedLogic.Extensions;

namespace SharedLogic {
    [MessagePackObject]
    public class CryptoData : IMessagePackSerializationCallbackReceiver {
        public static Action OnCheatDetect = () => { };

        [Key(0)] public byte[] Data;
        private byte[] _map;
        [Key(1)] public byte[] Order;
        [Key(2)] public int Hash;
        /// <summary>
        /// Unseeded per instance, so positions differ between runs.
        /// </summary>
        private readonly Random _r = new Random();


        #region ctor

        public CryptoData() // for deserialize 
        {
        }

        /// <summary>
        /// size must be at least targetLength, or Create could never find enough free positions.
        /// The map gets one bit per Data byte, rounded up: size 9 gives 2 map bytes.
        /// </summary>
        public CryptoData(byte size, byte targetLength) {
            if (size < targetLength)
                throw new ArgumentException("size must be great or equal targetLength");

            Data = new byte[size];
            var mapLength = size / 8;
            if (size % 8 > 0)
                mapLength++;
            _map = new byte[mapLength];
            Order = new byte[targetLength];
            Hash = Data.ComputeHash();
        }

        #endregion

        /// <summary>
        /// Overwrites the first byte without updating Hash, so the next checked call fails unless
        /// that byte was already 255.
        /// </summary>
        public void MakeFuck() {
            Data[0] = byte.MaxValue;
        }

        /// <summary>
        /// For each byte it retries random positions until one has a clear map bit, so positions
        /// never repeat. array must be at least Order.Length long.
        /// </summary>
        public void Create(ref byte[] array, bool check = true) {
            if (check)
                CheckHash();

            var targetLength = (byte) Order.Length;

            for (short i = 0; i < targetLength; i++) {
                var success = false;
                while (!success) {
                    var pos = _r.Next(0, Data.Length);
                    // Position 11 maps to map byte 1 and bit 3, which is mask 8.
                    var by = pos / 8;
                    var b = pos % 8;
                    if (!GetBit(_map[by], GetMask(b))) {
                        Order[i] = (byte) pos;
                        WriteBit(ref _map[by], GetMask(b));
                        Data[pos] = array[i];
                        success = true;
                    }
                }
            }

            Hash = Data.ComputeHash();
        }

        /// <summary>
        /// array must be no longer than Order; each element is read from its recorded position.
        /// </summary>
        public void Get(ref byte[] array) {
            CheckHash();
            for (var i = 0; i < array.Length; i++) {
                array[i] = Data[Order[i]];
            }
        }

        /// <summary>
        /// Clearing first frees the old positions, so each Set places the bytes anew.
        /// </summary>
        public void Set(ref byte[] array) {
            Clear();

            Create(ref array);
        }

        private void Clear() {
            for (short i = 0; i < Order.Length; i++) {
                var pos = Order[i];
                var by = pos / 8;
                var b = pos % 8;
                ClearBit(ref _map[by], GetMask(b));
            }
        }

        private byte GetMask(int bitInByteIndex) {
            return (byte) (1 << bitInByteIndex);
        }


        private bool GetBit(byte b, byte mask) {
            return (b & mask) != 0;
        }

        private void WriteBit(ref byte b, byte mask) {
            b = (byte) (b | mask);
        }

        private void ClearBit(ref byte b, byte mask) {
            b &= (byte) ~mask;
        }

        private void CheckHash() {
            if (Hash != Data.ComputeHash()) {
                OnCheatDetect();

                throw new Exception("try to cheating");
            }
        }

        public void OnBeforeSerialize() {
        }

        /// <summary>
        /// _map is not serialized, so it is rebuilt all clear, sized ceil(Data.Length / 8).
        /// </summary>
        public void OnAfterDeserialize() {
            var mapLength = Data.Length / 8;
            if (Data.Length % 8 > 0)
                mapLength++;
            _map = new byte[mapLength];
        }
    }
}
