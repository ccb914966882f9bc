/*
 * Small helpers: copying a non-generic list into a typed array, reordering a list in place by a
 * given order, and turning passwords into Base64 text protected by DPAPI for the current Windows
 * user and back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace EcoLoginWizard
{
    internal static class Util
    {
        /// <summary>リストの要素を配列にします。</summary>
        public static T[] Convert<T>(IList list)
        {
            var array = new T[list.Count];
            for (int i = 0; i < list.Count; i++)
                array[i] = (T)list[i];
            return array;
        }

        /// <summary>
        /// order にある要素をその順に先頭へ並べ、order にない要素をもとの順でその後ろに並べます。
        /// </summary>
        public static void SortBy<T>(List<T> list, T[] order)
        {
            var sorted = new List<T>(list.Count);
            foreach (var item in order)
            {
                // IndexOf takes only the first match, so list [a, b, c, d] with order [c, x, a]
                // becomes [c, a, b, d], while list [a, a, b] with order [a] becomes [a, b] because
                // the second a is in order and is skipped below.
                var index = list.IndexOf(item);
                if (0 <= index)
                    sorted.Add(list[index]);
            }
            foreach (var item in list)
            {
                if (Array.IndexOf(order, item) < 0)
                    sorted.Add(item);
            }
            list.Clear();
            list.AddRange(sorted);
        }

        /// <summary>パスワードを Windows のユーザーごとに暗号化（DPAPI）し、Base64 で表します。</summary>
        public static string Protect(string text)
        {
            // With CurrentUser scope, only the same Windows user can decrypt the result.
            return System.Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(text), null, DataProtectionScope.CurrentUser));
        }

        /// <summary>
        /// Protect で表したパスワードを戻します。暗号化されていない値（以前の idlist.txt）はそのまま返します。
        /// </summary>
        public static string Unprotect(string text)
        {
            // Text that is not Base64 raises FormatException, and Base64 this user cannot decrypt
            // raises CryptographicException; both return the input unchanged.
            try
            {
                return Encoding.UTF8.GetString(ProtectedData.Unprotect(System.Convert.FromBase64String(text), null, DataProtectionScope.CurrentUser));
            }
            catch (FormatException)
            {
                return text;
            }
            catch (CryptographicException)
            {
                return text;
            }
        }
    }
}
