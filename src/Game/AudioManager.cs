/*
 * Sets up map audio: HearRange holds per-source hearing distances, zeroed for deaf players, and
 * AudioManager drives two AudioSource components on its object. AddAudioClip or PlayBgMusic must
 * run before any other Play method, since only those two bind the music and effects sources.
 * AddAudioClip also places a PfbAudio prefab on every cell whose grid type is in its list.
 */
using UnityEngine;

namespace Game
{
    public class HearRange
    {
        public float FireCamp = 100; // 篝火的听声距离是100m
        public float Beast = 30; // 野兽的听声距离是30米
        public float River = 10; // 河流的听声距离是10米
        /// <summary>
        /// A Deaf actor type zeroes all three distances; any other type keeps the defaults.
        /// </summary>
        public HearRange(int actorType)
        {
            if(actorType == ePlayerType.Deaf)
            {
                FireCamp = 0; // 聋子听不到声音
                Beast = 0;
                River = 0;
            }
        }
    }

    public class AudioManager : UnitySingleton<AudioManager>
    {
        AudioSource musicSource;
        AudioSource mfxSource;
        public AudioClip FallClip;
        public AudioClip HitClip;
        public AudioClip EndClip;
        public AudioClip SongClip;
        public void AddAudioClip()
        {
            AudioSource[] audios = GetComponents<AudioSource>();

            // Needs at least two AudioSource components; index 0 is music and index 1 is effects.
            musicSource = audios[0];
            mfxSource = audios[1];
            // 添加所有音频
            for (int i = 1; i <= 30; i++)
            {
                // Coordinates run from 1 to 30 inclusive on both axes, giving 900 grid lookups.
                for (int k = 1; k <= 30; k++)
                {
                    int grid = DataMapConfig.Instance.GetGrid(i, k);
                    switch (grid)
                    {
                        case MapType.MAround:
                        case MapType.WAround:
                        case MapType.Fire:
                        case MapType.Wall:
                        case MapType.Wood:
                        case MapType.Monster:
                        case MapType.Water:
                        case MapType.Blank:
                            GameObject audio = GameObject.Instantiate(Resources.Load<GameObject>("Prefab/PfbAudio"));
                            audio.GetComponent<ClickAudio>().Init(grid);
                            audio.transform.position = MapManager.ToWorldPos(new Vector2(i, k));
                            break;

                    }
                }
            }
        }

        public void PlayBgMusic()
        {
            AudioSource[] audios = GetComponents<AudioSource>();

            musicSource = audios[0];
            mfxSource = audios[1];

            // Blind mode skips background music, but effects and end music still play.
            if (!MyGameManager.Instance.IsBlind)
            {
                musicSource.Play();
            }
        }

        public void PlayFallFx()
        {
            // All effects share one source, so a new effect cuts off the one playing.
            mfxSource.clip = FallClip;
            mfxSource.Play();
        }


        public void PlayHitFx()
        {
            mfxSource.clip = HitClip;
            mfxSource.Play();
        }

        public void PlayEndMusic()
        {
            musicSource.clip = EndClip;
            musicSource.Play();

        }

        public void PlaySong()
        {
            mfxSource.clip = SongClip;
            mfxSource.Play();
        }
    }

}
