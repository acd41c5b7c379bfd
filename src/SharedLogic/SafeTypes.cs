/*
 * Wrappers for numbers whose bytes live only in a CryptoData. Each setter encodes the value into
 * the scratch _array, stores it with Set, then zeroes the scratch bytes. Each getter reads the
 * bytes back with Get, which checks the hash first. Only Crypto is serialized, so the value
 * travels in its scattered form.
 */
using MessagePack;
using UnityEngine;

namespace SharedLogic {
   
    [MessagePackObject]
    public class SafeByte {
        [IgnoreMember]
        public byte Value {
            get {
                Crypto.Get(ref _array);
                return _array[0];
            }
            set {
                _array[0] = value;
                Crypto.Set(ref _array);
                _array[0] = 0;
            }
        }

        /// <summary>
        /// Three Data bytes hold the one value byte.
        /// </summary>
        [Key(0)] public CryptoData Crypto = new CryptoData(3, 1);
        private byte[] _array = new byte[1];
    }

    [MessagePackObject]
    public class SafeFloat {
        [IgnoreMember]
        public unsafe float Value {
            get {
                Crypto.Get(ref _array);
                return ToSingle(_array);
            }
            set {
                // Reinterprets the float's bits and stores them least significant byte first: 1.0f
                // (0x3F800000) becomes [0x00, 0x00, 0x80, 0x3F].
                var to = *(uint*) &value;
                _array[0] = (byte) (to & 0xff);
                _array[1] = (byte) ((to >> 8) & 0xff);
                _array[2] = (byte) ((to >> 16) & 0xff);
                _array[3] = (byte) ((to >> 24) & 0xff);

                Crypto.Set(ref _array);
                _array[0] = 0;
                _array[1] = 0;
                _array[2] = 0;
                _array[3] = 0;
            }
        }

        /// <summary>
        /// Rebuilds the bits in the same little-endian order the setter used.
        /// </summary>
        private static uint ToUInt32(byte[] value) {
            return value[0] | ((uint) value[1] << 8) | ((uint) value[2] << 16) |
                   ((uint) value[3] << 24);
        }

        private static unsafe float ToSingle(byte[] value) {
            var i = ToUInt32(value);
            return *(float*) (&i);
        }

        [Key(0)] public CryptoData Crypto = new CryptoData(4 + 5, 4);
        private byte[] _array = new byte[4];
    }

    [MessagePackObject]
    public class SafeInt {
        [IgnoreMember]
        public int Value {
            get {
                Crypto.Get(ref _array);
                // Big-endian read. Shifting byte 0 into the top bits restores the sign: four 0xFF
                // bytes read back as -1.
                return _array[3] | (_array[2] << 8) | (_array[1] << 16) | (_array[0] << 24);
            }
            set {
                // Most significant byte first: 0x01020304 becomes [1, 2, 3, 4].
                _array[0] = (byte) (value >> 24);
                _array[1] = (byte) (value >> 16);
                _array[2] = (byte) (value >> 8);
                _array[3] = (byte) value;

                Crypto.Set(ref _array);
                _array[0] = 0;
                _array[1] = 0;
                _array[2] = 0;
                _array[3] = 0;
            }
        }

        [Key(0)] public CryptoData Crypto = new CryptoData(4 + 5, 4);
        private byte[] _array = new byte[4];
    }

    [MessagePackObject]
    public class SafeLong {
        [IgnoreMember]
        public long Value {
            get {
                Crypto.Get(ref _array);

                var r = BytesToLong(_array);
                return r;
            }
            set {
                SetBytes(value);
                Crypto.Set(ref _array);
                _array[0] = 0;
                _array[1] = 0;
                _array[2] = 0;
                _array[3] = 0;
                _array[4] = 0;
                _array[5] = 0;
                _array[6] = 0;
                _array[7] = 0;
            }
        }

        /// <summary>
        /// Fills from index 7 down, taking the low 8 bits each step, so index 0 ends up with the
        /// most significant byte.
        /// </summary>
        private void SetBytes(long l) {
            for (var i = 7; i >= 0; i--) {
                _array[i] = (byte) (l & 0xFF);
                l >>= 8;
            }
        }

        /// <summary>
        /// Reverse of SetBytes; after eight shifts the first byte sits in the top 8 bits.
        /// </summary>
        private long BytesToLong(byte[] b) {
            long result = 0;
            for (var i = 0; i < 8; i++) {
                result <<= 8;
                result |= (b[i] & 0xFF);
            }

            return result;
        }

        [Key(0)] public CryptoData Crypto = new CryptoData(8 + 4, 8);
        private byte[] _array = new byte[8];
    }

    public class SafeShort {
    }
}
