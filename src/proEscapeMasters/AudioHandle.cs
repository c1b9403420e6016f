/*
 * Plays game sound through five Unity AudioSource components taken from a MainMono: one looping
 * background source, three one-shot front sources used as a small overlap pool, and one source for
 * a looping effect. Callers pass integer indexes that are mapped to Resources paths under Audio/,
 * and the handle records which index each source last started so StopIndex can find it. SetCom
 * must be called before Init, because Init copies the sources out of that object. Every play, stop
 * and switch method then assumes Init has run, and each play call first checks a PlayerPrefs
 * string.
 */
using UnityEngine;

namespace proEscapeMasters
{
    public class AudioHandle
    {
        MainMono Com;
        AudioSource audioBg;
        AudioSource audioFr;
        AudioSource audioFr2;
        AudioSource audioFr3;
        AudioSource audioFrLoop;

        /// <summary>
        /// Index last started on each source, or -1 for none. An index is not cleared when its clip
        /// ends by itself, only by StopIndex or the switch methods.
        /// </summary>
        int CurBgIndex;
        int CurIndex;
        int CurIndex2;
        int CurIndex3;
        int CurIndexLoop;

        public void PlayBGIndex(int index)
        {
            __PlayBGIndex(index);
        }
        public void PlayIndex(int index,bool loop)
        {
            __PlayIndex(index,loop);
        }
        public void StopIndex(int index)
        {
            __StopIndex(index);
        }
        public void SetCom(MainMono com)
        {
            Com = com;
        }
        public void Init()
        {
            __Init();
        }
        public void RemoveAtAll()
        {
            __RemoveAtAll();
        }
        public void SwitchBgAudio(bool bo)
        {
            __SwitchBgAudio(bo);
        }
        public void SwitchAudio(bool bo)
        {
            __SwitchAudio(bo);
        }
        /// <summary>
        /// Copies the sources out of Com and sets every tracked index to -1, so a first
        /// PlayBGIndex(0) is not mistaken for a repeat.
        /// </summary>
        void __Init()
        {
            audioBg = Com.m_auBG;
            audioFr = Com.m_auFront;
            audioFr2 = Com.m_auFront2;
            audioFr3 = Com.m_auFront3;
            audioFrLoop = Com.m_auFrontLoop;
            CurIndex = -1;
            CurIndex2 = -1;
            CurIndex3 = -1;
            CurBgIndex = -1;
            CurIndexLoop = -1;
        }
        void __PlayBGIndex(int index)
        {
            // A repeat request for the current track returns here, so calling this every frame
            // does not restart the music. CurBgIndex is reset to -1 when background is switched
            // off, which lets the same index start again.
            if (CurBgIndex == index) return;

            // Only the exact stored value "false" mutes. An unset key or any other value lets
            // playback go on, and a muted call leaves CurBgIndex unchanged.
            if (PlayerPrefs.GetString("BGSoundSwitch") == "false")
            {
                return;
            }
            CurBgIndex = index;
            audioBg.Stop();
            audioBg.loop = true;
            // Only index 0 maps to a clip; any other index assigns a null clip.
            audioBg.clip = __GetBGAudio(index);
            audioBg.Play();
        }
        void __PlayIndex(int index,bool loop = false)
        {
            // A loop request for the index already sounding on the loop source is ignored. A
            // different index, or the same one after it stopped, restarts that source.
            if (CurIndexLoop == index && loop && audioFrLoop.isPlaying) return;
            if (PlayerPrefs.GetString("FMouseSwitch") == "false")
            {
                return;
            }
            if (loop)
            {
                CurIndexLoop = index;
                audioFrLoop.Stop();
                audioFrLoop.loop = loop;
                audioFrLoop.clip = __GetAudio(index);
                audioFrLoop.Play();
            }
            else
            {
                // One-shots go to the first idle source among audioFr and audioFr2; when both are
                // busy, audioFr3 is taken even if it is playing. Example: four overlapping calls
                // fill audioFr, audioFr2 and audioFr3, and the fourth cuts off the third and
                // overwrites CurIndex3.
                if (!audioFr.isPlaying)
                {
                    CurIndex = index;
                    audioFr.Stop();
                    audioFr.loop = loop;
                    audioFr.clip = __GetAudio(index);
                    audioFr.Play();
                }
                else if (!audioFr2.isPlaying)
                {
                    CurIndex2 = index;
                    audioFr2.Stop();
                    audioFr2.loop = loop;
                    audioFr2.clip = __GetAudio(index);
                    audioFr2.Play();
                }
                else
                {
                    CurIndex3 = index;
                    audioFr3.Stop();
                    audioFr3.loop = loop;
                    audioFr3.clip = __GetAudio(index);
                    audioFr3.Play();
                }
            }
        }
        void __StopIndex(int index)
        {
            // The loop source is checked first, and only the first slot holding the index is
            // stopped, so if one index sits in two slots a single call stops just one of them.
            if (CurIndexLoop == index)
            {
                audioFrLoop.Stop();
                CurIndexLoop = -1;
            }
            else if (CurIndex == index)
            {
                audioFr.Stop();
                CurIndex = -1;
            }
            else if (CurIndex2 == index)
            {
                audioFr2.Stop();
                CurIndex2 = -1;
            }
            else if (CurIndex3 == index)
            {
                audioFr3.Stop();
                CurIndex3 = -1;
            }
        }
        void __RemoveAtAll()
        {
            // Stops and forgets every front and loop sound; the background source is left as it
            // is.
            __SwitchAudio(false);
        }
        void __SwitchBgAudio(bool bo)
        {
            if (bo)
            {
                audioBg.Play();
            }
            else
            {
                audioBg.Stop();
                CurBgIndex = -1;
            }
        }
        void __SwitchAudio(bool bo)
        {
            // Play restarts each source from the start of whatever clip it still holds, including
            // clips that had already finished.
            if (bo)
            {
                audioFr.Play();
                audioFr2.Play();
                audioFr3.Play();
                audioFrLoop.Play();
            }
            else
            {
                audioFr.Stop();
                audioFr2.Stop();
                audioFr3.Stop();
                audioFrLoop.Stop();
                CurIndex = -1;
                CurIndex2 = -1;
                CurIndex3 = -1;
                CurIndexLoop = -1;
            }
        }
        AudioClip __GetBGAudio(int index)
        {
            string a = "";
            switch(index)
            {
                case 0:
                    a = "Audio/BGM";
                    break;
            }
            if (!string.IsNullOrEmpty(a))
                return Resources.Load(a) as AudioClip;
            return null;
        }
        AudioClip __GetAudio(int index)
        {
            // Indexes 0 to 32 map to the clip paths below; anything else leaves the path empty and
            // returns null. Callers refer to sounds by these numbers, so inserting or reordering
            // cases changes which sound every existing call plays.
            string a = "";
            switch (index)
            {
                case 0:
                    a = "Audio/boom";
                    break;
                case 1:
                    a = "Audio/box";
                    break;
                case 2:
                    a = "Audio/button";
                    break;
                case 3:
                    a = "Audio/climb1";
                    break;
                case 4:
                    a = "Audio/climb2";
                    break;
                case 5:
                    a = "Audio/die";
                    break;
                case 6:
                    a = "Audio/dig";
                    break;
                case 7:
                    a = "Audio/driving";
                    break;
                case 8:
                    a = "Audio/drop";
                    break;
                case 9:
                    a = "Audio/eat";
                    break;
                case 10:
                    a = "Audio/encourage";
                    break;
                case 11:
                    a = "Audio/fight1";
                    break;
                case 12:
                    a = "Audio/fight2";
                    break;
                case 13:
                    a = "Audio/fight3";
                    break;
                case 14:
                    a = "Audio/fly";
                    break;
                case 15:
                    a = "Audio/goldcollect";
                    break;
                case 16:
                    a = "Audio/lose";
                    break;
                case 17:
                    a = "Audio/swim";
                    break;
                case 18:
                    a = "Audio/win";
                    break;
                case 19:
                    a = "Audio/wait";
                    break;
                case 20:
                    a = "Audio/active";
                    break;
                case 21:
                    a = "Audio/voice1";
                    break;
                case 22:
                    a = "Audio/voice2";
                    break;
                case 23:
                    a = "Audio/consider1";
                    break;
                case 24:
                    a = "Audio/consider2";
                    break;
                case 25:
                    a = "Audio/burn";
                    break;
                case 26:
                    a = "Audio/pickup";
                    break;
                case 27:
                    a = "Audio/run";
                    break;
                case 28:
                    a = "Audio/land";
                    break;
                case 29:
                    a = "Audio/transport1";
                    break;
                case 30:
                    a = "Audio/transport2";
                    break;
                case 31:
                    a = "Audio/transport3";
                    break;
                case 32:
                    a = "Audio/GetMoney";
                    break;
                default:break;
            }
            if (!string.IsNullOrEmpty(a))
                return Resources.Load(a) as AudioClip;
            return null;
        }

    }
}
