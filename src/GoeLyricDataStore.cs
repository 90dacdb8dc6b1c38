/*
 * Looks up the lyric line, or its index, that is current at a given song time, using an
 * inspector-filled list of lines with start times. Both lookups expect the list sorted by
 * ascending startTime and stop at the first entry that has not yet started.
 */
using UnityEngine;

/// <summary>
/// 歌詞のデータを保持しているデータベースクラス。
/// </summary>
public class GoeLyricDataStore : MonoBehaviour {

    public LyricData[] lyricDatas = new LyricData[0];




    /// <summary>
    /// 曲の時間を与えると現在の歌詞を返す
    /// </summary>
    public string GetLyric(float time)
    {
        if(lyricDatas == null || lyricDatas.Length == 0)
        {
            return string.Empty;
        }

        string lyric = lyricDatas[0].lyric;
        LyricData info = null;

        for(int i = 0; i < lyricDatas.Length; i++)
        {
            info = lyricDatas[i];

            if(info == null)
            {
                continue;
            }

            // The comparison is strict: with starts 0, 5 and 10, time 7 picks the second line,
            // while time 5 still keeps the first. Times before the first start also yield the
            // first line.
            if (time > info.startTime)
            {
                lyric = info.lyric;
            }
            else
            {
               break;
            }
        }


        return lyric;
    }

    /// <summary>
    /// 曲の時間を与えると現在の歌詞内のindexを返す
    /// </summary>
    public int GetLyricIndex(float time)
    {
        // A null or empty list gives index 0, the same as the first line.
        if(lyricDatas == null || lyricDatas.Length == 0)
        {
            return 0;
        }

        int index = 0;
        LyricData info = null;

        for(int i = 0; i < lyricDatas.Length; i++)
        {
            info = lyricDatas[i];

            if(info == null)
            {
                continue;
            }

            if (time > info.startTime)
            {
                index = i;
            }
            else
            {
               break;
            }
        }

        return index;
    }

}



/// <summary>
/// 歌詞データクラス
/// </summary>
[System.Serializable]
public class LyricData
{
    public string lyric;
    public float  startTime;
}
