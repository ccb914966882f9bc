/*
 * Defines the library's exception types. Each has only a parameterless constructor that passes a
 * fixed Japanese message to Exception, so a failure is told apart by its type rather than by any
 * data it carries.
 */
using System;

namespace EcoLibrary
{
    /// <summary>
    /// ログイン失敗しました
    /// </summary>
    public class LoginFailureException : Exception
    {
        public LoginFailureException()
            : base("ログインできませんでした。")
        { }
    }

    /// <summary>
    /// ユーザーの操作が中断された
    /// </summary>
    public class LoginAbortedException : Exception
    {
        public LoginAbortedException()
            : base("ログイン操作が中断されました。")
        { }
    }

    /// <summary>
    /// カードの中にアトラクションIDが見つからない
    /// </summary>
    public class AttrancionIDNotFoundException : Exception
    {
        public AttrancionIDNotFoundException()
            : base("ガンホーIDの中に指定されたアトラクションIDが見つかりません。")
        { }
    }

    public class IDLockException : Exception
    {
        // アカウントロックされている
        public IDLockException()
            : base("ガンホーIDの中に指定されたアトラクションIDが見つかりません。")
        { }
    }

    /// <summary>
    /// クライアントが見つからない
    /// </summary>
    public class ClientNotFoundException : Exception
    {
        /// <summary>
        /// LaunchData throws this from its single sign-on getters whenever reading its settings
        /// file failed for any reason, not only when the install folder is missing.
        /// </summary>
        public ClientNotFoundException()
            : base("ECO のインストールフォルダが見つかりません。")
        { }
    }

    /// <summary>
    /// 起動できなかった
    /// </summary>
    public class LaunchingException : Exception
    {
        public LaunchingException()
            : base("起動に失敗しました。")
        { }
    }
}
