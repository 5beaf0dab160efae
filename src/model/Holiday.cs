/*
 * Holds one holiday: its date, the year taken from that date, and a name passed through the
 * CharacterCode checks before it is stored.
 */
using DTDR_Next.utl;
using System;

namespace DTDR_Next.model
{
    public class Holiday
    {
        string _Name;

        public Holiday(DateTime d, string name)
        {
            this.HoliDate = d;
            this.Name = name;
            this.Year = d.Year;
        }

        #region プロパティ
        /// <summary>
        /// Year is copied from the constructor's date once; assigning HoliDate later does not
        /// change it.
        /// </summary>
        public int Year { get; private set; }
        public DateTime HoliDate { get; set; }
        public string Name
        {
            get
            {
                return this._Name;
            }
            // A failed check keeps the old value and raises no error, so a name rejected in the
            // constructor leaves Name null.
            set
            {
                // 8文字までに制限
                string tempMoji = CharacterCode.CheckMojiLength(value, 8);

                // 取り出した値が全角文字を含んでいないか確認
                if (CharacterCode.CheckMojiCode(tempMoji))
                {
                    // 全角文字を含んでいない場合のみ更新
                    _Name = tempMoji;
                }

            }
        }
        #endregion


    }
}
