/*
 * Holds a song's score as chapters of periods of notes, turns each period's compact text into
 * NoteModel lists, and converts note lengths into hit times. Each period keeps its melody in main
 * and its harmony in second as comma-separated name[letters] tokens, where each duration letter
 * from O to G stands for a power of two from 1 to 256. SongModel.Init calls SongDetail.Init, which
 * parses every period and then clears both strings; NoteModelList parses lazily on first read if
 * Init was skipped. RefreshNoteTime then walks every note once in order, and note counts are
 * cached on first read.
 */
using System.Collections.Generic;
using UnityEngine;


[System.Serializable]
public class SongModel
{
    public List<SongDetail> chapters = new List<SongDetail>();//章节信息
    public int id;//歌曲编号
    public string name;//名称
    public string author;//作者

    public int length;
    /// <summary>
    /// -1 means not yet counted; noteCnt fills it on first read.
    /// </summary>
    private int _notecnt = -1;
    /// <summary>
    /// Set by the first RefreshNoteTime call, so any later call returns at once, even with a
    /// different speed or height.
    /// </summary>
    private bool refresh = false;
    /// <summary>
    /// After this call every period's main and second are null, so parsing can no longer be
    /// repeated from them.
    /// </summary>
    public void Init()
    {
        length = 0;
        for (int i = 0; i < chapters.Count; i++)
        {
            chapters[i].Init();
        }
    }

    /// <summary>
    /// Fills each NoteModel.time from the beats that come before it: those beats times
    /// _single_height, divided by _speed times GlobalManager's ConstFrameCnt. It reads
    /// NoteModelList, so periods are parsed here if Init has not run.
    /// </summary>
    public void RefreshNoteTime(float _speed, float _single_height)
    {
        if (refresh)
        {
            return;
        }
        refresh = true;
        float totalBeats = 0f;
        float beatsPerUnit = 0f;
        for (int i = 0; i < chapters.Count; i++)
        {
            // beatsPerUnit is the number of beats per duration unit: with baseBeats 2 one unit is
            // one beat, with baseBeats 4 one unit is half a beat.
            beatsPerUnit = 1 / ((float)chapters[i].baseBeats * 0.5f);
            for (int j = 0; j < chapters[i].periods.Count; j++)
            {
                for (int k = 0; k < chapters[i].periods[j].NoteModelList.Count; k++)
                {
                    // A note's time comes from the total beats of every note before it, each counted
                    // by its own chapter's baseBeats, so the list order here is the play order.
                    chapters[i].periods[j].NoteModelList[k].time = totalBeats * _single_height / (_speed *SimpleSingleton<GlobalManager>.Instance.ConstFrameCnt);
                    // Example: in a chapter with baseBeats 4, beatsPerUnit is 0.5, so notes of
                    // VerseDur 4 and 2 get times 0 and 2 * _single_height / (_speed *
                    // ConstFrameCnt), and totalBeats ends at 3.
                    totalBeats += chapters[i].periods[j].NoteModelList[k].VerseDur * beatsPerUnit;
                }
            }
        }
    }

    /// <summary>
    /// Total notes in all chapters, summed once and cached; because the -1 sentinel is never reset,
    /// notes added later are not counted.
    /// </summary>
    public int noteCnt
    {
        get
        {
            if (_notecnt == -1)
            {
                _notecnt = 0;
                for (int i = 0; i < chapters.Count; i++)
                {
                    _notecnt += chapters[i].noteCnt;
                }
            }
            return _notecnt;
        }
    }

    /// <summary>
    /// Maps one duration letter to its length in units, doubling from O=1 through N=2 and M=4 up to
    /// G=256; any other character, lower case included, counts as 0 and adds nothing to a sum.
    /// </summary>
    public static int ConvertDurationType(char ch)
    {
        if (ch == 'O')
            return 1;
        else if (ch == 'N')
            return 2;
        else if (ch == 'M')
            return 4;
        else if (ch == 'L')
            return 8;
        else if (ch == 'K')
            return 16;
        else if (ch == 'J')
            return 32;
        else if (ch == 'I')
            return 64;
        else if (ch == 'H')
            return 128;
        else if (ch == 'G')
            return 256;
        else
            return 0;
    }

    /// <summary>
    /// Inverse of ConvertDurationType for a total: one G for each full 256, then at most one letter
    /// for each remaining power of two from H (128) down to O (1). Example: 300 gives G (44 left),
    /// J (12 left), L (4 left), M, so "GJLM", whose letters sum back to 300. Zero or negative input
    /// returns null, not an empty string.
    /// </summary>
    public static string GetDurationStr(int duration)
    {
        string s = null;
        while (duration >= 256)
        {
            s = s + "G";
            duration -= 256;
        }
        // After the loop duration is below 256, so each quotient here is 0 or 1 and each check
        // reads one bit.
        if (duration / 128 == 1)
        {
            duration %= 128;
            s = s + "H";
        }
        if (duration / 64 == 1)
        {
            duration %= 64;
            s = s + "I";
        }
        if (duration / 32 == 1)
        {
            duration %= 32; s = s + "J";
        }
        if (duration / 16 == 1)
        {
            duration %= 16;
            s = s + "K";
        }
        if (duration / 8 == 1)
        {
            duration %= 8; s = s + "L";
        }
        if (duration / 4 == 1)
        {
            duration %= 4; s = s + "M";
        }
        if (duration / 2 == 1)
        {
            duration %= 2;
            s = s + "N";
        }
        if (duration == 1)
        {
            duration %= 4;
            s = s + "O";
        }
        return s;
    }

    /// <summary>
    /// One chapter; its baseBeats sets how duration units turn into beats in RefreshNoteTime.
    /// </summary>
    [System.Serializable]
    public class SongDetail
    {
        public int bpm;
        public string beats;
        public int baseBeats;//银1 金2的音符为一拍
        public int length;

        public List<SongPeriod> periods = new List<SongPeriod>();
        private int _notecnt = -1;

        /// <summary>
        /// The parsed NoteModel lists keep the notes once main and second are cleared, and
        /// NoteModelList skips parsing as long as its list is not null.
        /// </summary>
        public void Init()
        {
            for (int i = 0; i < periods.Count; i++)
            {
                periods[i].Init();
                periods[i].main = null;
                periods[i].second = null;
            }
        }

        /// <summary>
        /// Reads each period's NoteModelList, so it can trigger parsing, and caches the sum under
        /// the same -1 rule as SongModel.noteCnt.
        /// </summary>
        public int noteCnt
        {
            get
            {
                if (_notecnt == -1)
                {
                    _notecnt = 0;
                    for (int i = 0; i < periods.Count; i++)
                    {
                        _notecnt += periods[i].NoteModelList.Count;
                    }
                }
                return _notecnt;
            }
        }
    }

    /// <summary>
    /// A period: main holds melody tokens, second holds harmony tokens, and length is the summed
    /// VerseDur of the parsed melody notes.
    /// </summary>
    [System.Serializable]
    public class SongPeriod
    {
        public string main;
        public string second;
        public int length;

        public List<NoteModel> _NoteModelList;

        /// <summary>
        /// Parses main into one NoteModel per token, then lays the second tokens over those notes
        /// by position. When the list already has notes nothing is parsed, but length is still
        /// reset to 0.
        /// </summary>
        public void Init()
        {
            length = 0;
            if (_NoteModelList == null || _NoteModelList.Count == 0)
            {
                int noteindex = 0;
                int totallen = 0;
                int startpos = 0;
                _NoteModelList = new List<NoteModel>();
                // Spaces are stripped first, so "A [M] , B [M]" parses the same as "A[M],B[M]".
                main = main.Replace(" ", "");
                var datalist = main.Split(',');
                if (datalist != null && datalist.Length != 0)
                {
                    for (int i = 0; i < datalist.Length; i++)
                    {
                        // Splitting "C[MN]" on both brackets gives "C", "MN" and an empty tail, so
                        // piece 0 is the name and piece 1 the letters; a token without brackets
                        // yields one piece and is dropped.
                        var tmpverselist = datalist[i].Split('[', ']');
                        if (tmpverselist.Length >= 2)
                        {
                            NoteModel _nm = new NoteModel();
                            _nm.VerseNameStr = tmpverselist[0];
                            _nm.VerseDurStr = tmpverselist[1];
                            _NoteModelList.Add(_nm);
                            length += _nm.VerseDur;
                        }
                    }
                }

                // Harmony pass: totallen is the running offset inside the current melody note,
                // startpos where the current harmony token begins, and noteindex the melody note
                // it attaches to.
                second = second.Replace(" ", "");
                datalist = second.Split(',');
                if (datalist != null && datalist.Length != 0)
                {

                    for (int i = 0; i < datalist.Length; i++)
                    {
                        if (!string.IsNullOrEmpty(datalist[i]))
                        {
                            var tmpverselist = datalist[i].Split('[', ']');

                            string namestr = tmpverselist[0];
                            string durstr = tmpverselist[1];
                            // A name holding "(" loses its first and last characters, so "(C&E)"
                            // becomes "C&E".
                            if (namestr.Contains("("))
                                namestr = namestr.Substring(1, namestr.Length - 2);

                            startpos = totallen;
                            NoteModel _nm = _NoteModelList[noteindex];
                            _nm.ChorusNames.Add(namestr);
                            // Position is the offset from the melody note's start; the length is
                            // set below once the token's end is known.
                            _nm.ChorusPoss.Add(totallen);

                            for (int j = 0; j < durstr.Length; j++)
                            {
                                totallen += ConvertDurationType(durstr[j]);
                            }

                            // The token reaches or passes the end of this melody note, so its
                            // length is cut there and the overflow carries on. Example: melody
                            // A[M],B[M] (4 each) with harmony x[L] (8): x gets position 0, length
                            // 4 on A, totallen drops to 4, and B receives an "empty" segment at 0
                            // of length 4.
                            if (_nm.VerseDur <= totallen)
                            {
                                _nm.ChorusLens.Add(_nm.VerseDur - startpos);
                                totallen -= _nm.VerseDur;

                                noteindex++;
                                // Harmony tokens left over after the last melody note are ignored.
                                if (noteindex >= _NoteModelList.Count)
                                {
                                    break;
                                }

                                startpos = 0;
                                //如果当前尚未匹配仍大于当前note dur 将后续的小节填充为空
                                for (int n = noteindex; n < _NoteModelList.Count; n++)
                                {
                                    // A note longer than the leftover gets an empty segment of the
                                    // leftover's length and becomes the note the next harmony
                                    // token lands on, at offset totallen; a note the leftover
                                    // fully covers is filled with empty and the leftover shrinks
                                    // by its length.
                                    if (_NoteModelList[n].VerseDur > totallen)
                                    {
                                        noteindex = n;

                                        AddEmpty(_NoteModelList[n], startpos, totallen);
                                        break;
                                    }
                                    else
                                    {
                                        AddEmpty(_NoteModelList[n], startpos, _NoteModelList[n].VerseDur);
                                        totallen -= _NoteModelList[n].VerseDur;
                                    }
                                }
                            }
                            else
                            {
                                // The token ends inside this melody note, so its full length is
                                // kept and the next token starts where it ends. Example: on A[M]
                                // with harmony x[N],y[N], x gets position 0, length 2, and y
                                // position 2, length 2, which ends the note.
                                _nm.ChorusLens.Add(totallen - startpos);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Runs the same melody and harmony steps as Init, but only when the list is null and
        /// without updating length; after Init it returns the parsed list as it is.
        /// </summary>
        public List<NoteModel> NoteModelList
        {
            get
            {
                if (_NoteModelList == null)
                {
                    int noteindex = 0;
                    int totallen = 0;
                    int startpos = 0;
                    _NoteModelList = new List<NoteModel>();
                    main = main.Replace(" ", "");
                    var datalist = main.Split(',');
                    if (datalist != null && datalist.Length != 0)
                    {
                        for (int i = 0; i < datalist.Length; i++)
                        {
                            var tmpverselist = datalist[i].Split('[', ']');
                            if (tmpverselist.Length >= 2)
                            {
                                NoteModel _nm = new NoteModel();
                                _nm.VerseNameStr = tmpverselist[0];
                                _nm.VerseDurStr = tmpverselist[1];
                                _NoteModelList.Add(_nm);
                            }
                        }
                    }

                    second = second.Replace(" ", "");
                    datalist = second.Split(',');
                    if (datalist != null && datalist.Length != 0)
                    {


                        for (int i = 0; i < datalist.Length; i++)
                        {
                            if (!string.IsNullOrEmpty(datalist[i]))
                            {
                                var tmpverselist = datalist[i].Split('[', ']');

                                string namestr = tmpverselist[0];
                                string durstr = tmpverselist[1];
                                if (namestr.Contains("("))
                                    namestr = namestr.Substring(1, namestr.Length - 2);

                                startpos = totallen;
                                NoteModel _nm = _NoteModelList[noteindex];
                                _nm.ChorusNames.Add(namestr);
                                _nm.ChorusPoss.Add(totallen);

                                for (int j = 0; j < durstr.Length; j++)
                                {
                                    totallen += ConvertDurationType(durstr[j]);
                                }

                                if (_nm.VerseDur <= totallen)
                                {
                                    _nm.ChorusLens.Add(_nm.VerseDur - startpos);
                                    totallen -= _nm.VerseDur;

                                    noteindex++;
                                    if (noteindex >= _NoteModelList.Count)
                                    {
                                        break;
                                    }

                                    startpos = 0;
                                    //如果当前尚未匹配仍大于当前note dur 将后续的小节填充为空
                                    for (int n = noteindex; n < _NoteModelList.Count; n++)
                                    {
                                        if (_NoteModelList[n].VerseDur > totallen)
                                        {
                                            noteindex = n;

                                            AddEmpty(_NoteModelList[n], startpos, totallen);
                                            break;
                                        }
                                        else
                                        {
                                            AddEmpty(_NoteModelList[n], startpos, _NoteModelList[n].VerseDur);
                                            totallen -= _NoteModelList[n].VerseDur;
                                        }
                                    }
                                }
                                else
                                {
                                    _nm.ChorusLens.Add(totallen - startpos);
                                }
                            }
                        }
                    }
                }
                return _NoteModelList;
            }
        }

        /// <summary>
        /// Records a placeholder harmony segment named "empty" from _startPos up to _dur; a
        /// zero-length span adds nothing, and the three chorus lists always grow together.
        /// </summary>
        public void AddEmpty(NoteModel _nm, int _startPos, int _dur)
        {
            if ((_dur - _startPos) == 0)
                return;
            _nm.ChorusNames.Add("empty");
            _nm.ChorusPoss.Add(_startPos);
            _nm.ChorusLens.Add(_dur - _startPos);
        }
    }

    /// <summary>
    /// One melody note with its duration letters and the harmony segments laid over it.
    /// </summary>
    [System.Serializable]
    public class NoteModel
    {
        public string VerseNameStr;//字符串格式
        private int _verseDur = -1;
        public string VerseDurStr;//字符串格式
        /// <summary>
        /// Parallel lists: index i of each describes one harmony segment (name, start offset inside
        /// this note, length), in duration units.
        /// </summary>
        public List<string> ChorusNames = new List<string>();
        public List<int> ChorusPoss = new List<int>();
        public List<int> ChorusLens = new List<int>();

        public int StartLength;//当前这个句子在整首乐谱中的开始位置
        public float time;//到达命中线的时间
        private string[] _verseNames;

        /// <summary>
        /// Sum of VerseDurStr's letters, e.g. "MN" gives 4 + 2 = 6; cached on first read, so later
        /// changes to VerseDurStr are not seen.
        /// </summary>
        public int VerseDur
        {
            get
            {
                if (_verseDur == -1)
                {
                    _verseDur = 0;
                    for (int i = 0; i < VerseDurStr.Length; i++)
                    {
                        _verseDur += ConvertDurationType(VerseDurStr[i]);
                    }
                }
                return _verseDur;
            }
        }

        /// <summary>
        /// Strips enclosing parentheses from VerseNameStr itself, then splits on '&amp;', so
        /// "(C&amp;E)" gives "C" and "E"; cached after the first read.
        /// </summary>
        public string[] VerseNames
        {
            get
            {
                if (_verseNames == null)
                {
                    if (VerseNameStr.Contains("("))
                        VerseNameStr = VerseNameStr.Substring(1, VerseNameStr.Length - 2);
                    _verseNames = VerseNameStr.Split('&');
                }
                return _verseNames;
            }
        }
        //主旋律是不是为空
        public bool isVerseNull
        {
            get
            {
                // A substring test, so any name containing "empty" or "mute" counts.
                return VerseNameStr.Contains("empty") || VerseNameStr.Contains("mute");
            }
        }
        //和声是不是为空
        public bool isChorusNull
        {
            get
            {
                // Starts true, so a note with no harmony segments counts as empty.
                bool isAllempty = true;
                for (int i = 0; i < ChorusNames.Count; i++)
                {
                    if (!ChorusNames[i].Contains("empty") && !ChorusNames[i].Contains("mute"))
                    {
                        isAllempty = false;
                        break;
                    }
                }
                return isAllempty;
            }
        }
    }
}
