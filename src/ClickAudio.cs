/*
 * Plays a map tile's sound. Init picks the clip from the tile type and hides the child sprite.
 * Each Play then broadcasts a ripple at the tile's normalized screen position, plays the clip and
 * triggers the hero reaction that matches the type. For water, monster and hole types it also
 * shows the sprite. Init must run before Play, since Play uses the fields that Init sets.
 */
using System.Collections.Generic;
using Game;
using UnityEngine;

public class ClickAudio : MonoBehaviour
{
    private AudioSource _audioSource;
    private int _audioType;
    private GameObject _spriteObj;
    /// <summary>
    /// Maps a tile type to a clip name under Resources/Audio; several types share one clip.
    /// </summary>
    private Dictionary<int, string> _dic = new Dictionary<int, string>
    {
        {MapType.Fire, "fire"},
        {MapType.Monster, "monster_sound"},
        {MapType.MAround, "monster_sound"},
        {MapType.WAround, "wateraround" },
        {MapType.Water, "water" },
        {MapType.FixedHole, "step_goodhole"},
        {MapType.FootStep, "step_grass"},
        {MapType.Wall, "wind"},
        {MapType.Blank, "step_grass"},
        {MapType.Wood, "wood"},
    };

    public void Init(int sourceType)
    {
        _audioSource = GetComponent<AudioSource>();
        // sourceType must be a key of _dic, or the indexer throws KeyNotFoundException before
        // _audioType is set.
        _audioSource.clip = Resources.Load<AudioClip>("Audio/" + _dic[sourceType]);
        _audioType = sourceType;
        _spriteObj = GetComponentInChildren<SpriteRenderer>().gameObject;
        _spriteObj.SetActive(false);
    }

    public void Play()
    {
        var screenPos = Camera.main.WorldToScreenPoint(this.transform.position);
        // Dividing by the screen size gives 0..1 for an on-screen tile; for example, x 960 on a
        // 1920-wide screen gives 0.5.
        EventCenter.Broadcast(EGameEvent.ShowRipple, screenPos.x / Screen.width, screenPos.y / Screen.height);
        _audioSource.Play();
        Monolog();
        if (_audioType == MapType.Water || _audioType == MapType.Monster || _audioType == MapType.Hole)
        {
            _spriteObj.SetActive(true);
        }
    }

    private void Monolog()
    {
        switch (_audioType)
        {
            case MapType.MAround:
            case MapType.Monster:
                Singleton<PlayerManager>.Instance.Hero.GetComponent<HeroAttr>().Roar();
                break;
            case MapType.WAround:
            case MapType.Water:
                Singleton<PlayerManager>.Instance.Hero.GetComponent<HeroAttr>().NearWater();
                break;
            case MapType.FixedHole:
                Singleton<PlayerManager>.Instance.Hero.GetComponent<HeroAttr>().FixedHole();
                break;
            case MapType.Fire:
                Singleton<PlayerManager>.Instance.Hero.GetComponent<HeroAttr>().AroundFire();
                break;
            case MapType.FootStep:
                Singleton<PlayerManager>.Instance.Hero.GetComponent<HeroAttr>().FootStep();
                break;
        }
    }
}
