using System.Collections.Generic;
using Game;
using UnityEngine;

public class ClickAudio : MonoBehaviour
{
    private AudioSource _audioSource;
    private int _audioType;
    private GameObject _spriteObj;
    /// <summary>
    /// Keys are the source type IDs given to Init. Several IDs share a clip.
    /// </summary>
    private Dictionary<int, string> _dic = new Dictionary<int, string>
    {
        {4, "fire"},
        {1042, "monster_sound"},
        {2, "monster_sound"},
        {3, "wateraround" },
        {1043, "water" },
        {1001, "step_goodhole"},
        {1002, "step_grass"},
        {5, "wind"},
        {1033, "step_grass"},
        {1041, "wood"},
    };

    public void Init(int sourceType)
    {
        _audioSource = GetComponent<AudioSource>();
        // An ID missing from _dic makes this indexer throw. Clips are loaded from Resources/Audio.
        _audioSource.clip = Resources.Load<AudioClip>("Audio/" + _dic[sourceType]);
        _audioType = sourceType;
        // A child SpriteRenderer is required. Its object stays hidden until Play.
        _spriteObj = GetComponentInChildren<SpriteRenderer>().gameObject;
        _spriteObj.SetActive(false);
    }

    public void Play()
    {
        var screenPos = Camera.main.WorldToScreenPoint(this.transform.position);
        // The ripple position is a screen fraction. A point at (960, 540) on a 1920x1080 screen
        // sends (0.5, 0.5).
        EventCenter.Broadcast(EGameEvent.ShowRipple, screenPos.x / Screen.width, screenPos.y / Screen.height);
        _audioSource.Play();
        Monolog();
        // Only these types reveal the sprite, and nothing here hides it again.
        if (_audioType == 1043 || _audioType == 1042 || _audioType == 1044)
        {
            _spriteObj.SetActive(true);
        }
    }

    private void Monolog()
    {
        // Types without a case, such as 5, 1033 and 1041, trigger no remark.
        switch (_audioType)
        {
            case 2:
            case 1042:
                Singleton<PlayerManager>.Instance.Hero.GetComponent<HeroAttr>().Roar();
                break;
            case 3:
            case 1043:
                Singleton<PlayerManager>.Instance.Hero.GetComponent<HeroAttr>().NearWater();
                break;
            case 1001:
                Singleton<PlayerManager>.Instance.Hero.GetComponent<HeroAttr>().FixedHole();
                break;
            case 4:
                Singleton<PlayerManager>.Instance.Hero.GetComponent<HeroAttr>().AroundFire();
                break;
            case 1002:
                Singleton<PlayerManager>.Instance.Hero.GetComponent<HeroAttr>().FootStep();
                break;
        }
    }
}
