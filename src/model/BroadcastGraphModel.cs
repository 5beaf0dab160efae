/*
 * BroadcastGraph reads only Hours and Minutes of each value, dropping seconds and days.
 */
using System;

namespace DTDR_Next.model
{
    /// <summary>
    /// 放送グラフの 1 本の帯。開始・終了の時刻(時・分)で位置が決まる。
    /// </summary>
    public class BroadcastGraphModel
    {
        public TimeSpan StartPosition { get; set; }
        public TimeSpan EndPosition { get; set; }
    }
}
