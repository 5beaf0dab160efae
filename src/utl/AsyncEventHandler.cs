using System;
using System.Threading.Tasks;

namespace DTDR_Next.utl
{
    /// <summary>
    /// 非同期イベントハンドラの定義
    /// </summary>
    /// <param name="sender">イベント送信元</param>
    /// <param name="e">イベント引数</param>
    public delegate Task AsyncEventHandler(object sender, EventArgs e);

    /// <summary>
    /// 型付き非同期イベントハンドラの定義
    /// </summary>
    /// <typeparam name="T">イベントデータ型</typeparam>
    /// <param name="sender">イベント送信元</param>
    /// <param name="e">型付きイベント引数</param>
    public delegate Task AsyncEventHandler<T>(object sender, T e) where T : EventArgs;
}
