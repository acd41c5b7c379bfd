/*
 * Every string-returning static method of MacOSHelper returns null and each void method does
 * nothing, whatever its argument. MacOSHelperNative holds no state and has only an empty
 * constructor.
 */
using UnityEngine;

namespace DevToDev
{
    public class MacOSHelper
    {
        public static string dtd_g() {return null;}
        public static string dtd_o() {return null;}
        public static string dtd_p() {return null;}
        public static string dtd_a() {return null;}
        public static string dtd_e() {return null;}
        public static string dtd_f() {return null;}
        public static string dtd_d() {return null;}
        public static void dtd_z() {}
        public static string dtd_i(string a) {return null;}
        public static void dtd_j(string a) {}
    }

    public class MacOSHelperNative
    {
        public MacOSHelperNative ()
        {
        }
    }
}
