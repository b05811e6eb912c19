/*
 * Holds the hero's per-run state: at most one carried piece of wood, a fire level of 1 or 2, and
 * one counter per story trigger so that each trigger's monologue can appear only on its first
 * call. Every line goes out through EventCenter as a ShowMonologue broadcast, and most triggers
 * choose their text, or stay silent, by MyGameManager.Instance.IsBlind. _stepBlank counts quiet
 * steps. Each shown monologue resets it to 0, and MonologBlank emits a random filler line only
 * after AddStepBlank has raised it to _stepLimit, so filler never directly follows a story line.
 */
using Game;
using UnityEngine;

public class HeroAttr : MonoBehaviour
{
    /// <summary>
    /// Wood carried; TryPickupWood keeps it at 0 or 1.
    /// </summary>
    int _wood = 0;
    /// <summary>
    /// Steps since the last shown monologue, checked against _stepLimit in MonologBlank.
    /// </summary>
    int _stepBlank = 0;
    /// <summary>
    /// This and the counters down to _aroundFire each count calls to their trigger method. Only the
    /// value 1, the first call, can show a line; later calls just keep incrementing.
    /// </summary>
    int _step = 0;
    int _roar = 0;
    int _hole = 0;
    int _monsterMark = 0;
    int _eatByMonster = 0;
    int _fixedHole = 0;
    int _fire1 = 0;
    int _fire2 = 0;
    int _footStep = 0;
    int _fallInWater = 0;
    int _nearWater = 0;
    int _aroundFire = 0;
    /// <summary>
    /// Filler lines are read in pairs. MonologBlank reads indices 0 to 9: the even index when
    /// IsBlind is false, and the odd index right after it when IsBlind is true.
    /// </summary>
    string[] _monologLine = {
        "<i>Orion</i>，我们能否再次<b>相遇</b>，亦或与死骸一起化为尘土？", "<i>Merope</i>，与你度过每一天都那么美妙，\n那么，让我守候在你的身边。",
        "我知道……我知道……<i>Orion</i>，\n我们终将在<color=#FF8232><b>篝火</b></color>相遇。", "<i> Merope</i>，之所以有勇气探索看不见的危险，\n是因为感受过你的温暖。",
        "<i>Orion</i>，我真的很想你。\n我一定会找到你，不顾一切将你紧拥。", "真正的死亡是被遗忘，<i>Merope</i>，\n正因为有你，我无惧肉体的痛苦。",
        "要经历多少<b> 痛苦</b>，才能与你重逢，\n期待在<color=#FF8232><b>篝火</b></color>处看到你的身影。", "一直在寻找，这<b>记忆</b>的羁绊，\n期待在<color=#32FFFF><b>篝火</b></color>处<b>听到</b>你的声音。",
        "季节啊，请不要变化，请不要将<color=#FF8232><b>篝火</b></color>熄灭，\n让<color=#FF8232><b>篝火</b></color>指引着Orion，指引我们相遇。", "如果愿望可以实现，我希望立刻达到<color=#32FFFF><b>篝火</b></color>，\n前往你的身边。"
    };
    /// <summary>
    /// Raised only by TryUpgradeFire and reset only by DowngradeFire, so it stays 1 or 2.
    /// </summary>
    int _fireLevel = 1;
    /// <summary>
    /// Number of AddStepBlank calls needed before a filler monologue may appear.
    /// </summary>
    int _stepLimit = 5;
    void Start()
    {
    }


    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Succeeds only when empty-handed. With one wood already carried it returns false and the
    /// count stays 1.
    /// </summary>
    public bool TryPickupWood()
    {
        if (_wood > 0)
        {
            return false;
        }
        _wood++;
        return true;
    }

    /// <summary>
    /// Consumes the single wood if one is held; otherwise returns false and changes nothing.
    /// </summary>
    public bool TryUseWood()
    {
        if (_wood < 1)
        {
            return false;
        }
        _wood -= 1;
        return true;
    }

    public bool CanUseWood()
    {
        return _wood >= 1;
    }

    /// <summary>
    /// True while the fire can still go up a level, matching the check in TryUpgradeFire.
    /// </summary>
    public bool CanUpgradeFire()
    {
        return _fireLevel <= 1;
    }

    /// <summary>
    /// Raises level 1 to 2. A second call returns false until DowngradeFire resets the level.
    /// </summary>
    public bool TryUpgradeFire()
    {
        if (_fireLevel > 1)
        {
            return false;
        }
        _fireLevel += 1;

        return true;
    }

    public void DowngradeFire()
    {
        _fireLevel = 1;
    }

    public bool IsFireBigger()
    {
        return _fireLevel > 1;
    }

    public void AddStepBlank()
    {
        _stepBlank += 1;
    }

    /// <summary>
    /// Worked example: with _stepLimit 5, the fifth AddStepBlank lets this through. Integer
    /// Random.Range(0, 5) yields 0 to 4, doubled to 0, 2, 4, 6 or 8. A sighted hero gets that line
    /// and a blind one gets the next, 1 to 9. The counter is reset first, so the next filler needs
    /// another five steps.
    /// </summary>
    public void MonologBlank()
    {
        if (_stepBlank < _stepLimit)
        {
            return;
        }
        _stepBlank = 0;

        int i = Random.Range(0, 5) * 2;
        if (!MyGameManager.Instance.IsBlind)
        {
            EventCenter.Broadcast<string>(EGameEvent.ShowMonologue, this._monologLine[i]);
        }
        else
        {
            EventCenter.Broadcast<string>(EGameEvent.ShowMonologue, this._monologLine[i + 1]);
        }
    }

    /// <summary>
    /// Shows one line on the first call and a different one on the second, each with a sighted and
    /// a blind variant. From the third call on, nothing is shown.
    /// </summary>
    public void Step()
    {
        _step += 1;
        if (_step == 1)
        {
            if (!MyGameManager.Instance.IsBlind)
            {
                // Resetting the quiet-step count here postpones the next filler monologue; every
                // branch below that shows a line does the same.
                _stepBlank = 0;
                EventCenter.Broadcast<string>(EGameEvent.ShowMonologue, "<i>Orion</i>，你在哪里，我们需要在这"
                    + "<color=#FF8232><b>篝火</b></color>");

            }
            else
            {
                _stepBlank = 0;
                EventCenter.Broadcast<string>(EGameEvent.ShowMonologue, "我得去<color=#32FFFF><b>篝火</b></color>那，" +
                    "<i>Merope</i>，不论你在哪，\n我们都会在<color=#32FFFF><b>篝火</b></color>相遇。");

            }
        }
        else if (_step == 2)
        {
            if (!MyGameManager.Instance.IsBlind)
            {
                _stepBlank = 0;
                EventCenter.Broadcast<string>(EGameEvent.ShowMonologue, "我只能<b>看到</b><i>Orion</i>，却不能" +
                    "<b>听到</b><i>Orion</i>的声音。\n<i>Orion</i>，多么想再<b>见到</b>你的身影。");

            }
            else
            {
                _stepBlank = 0;
                EventCenter.Broadcast<string>(EGameEvent.ShowMonologue, "我<b>看不见</b><i>Merope</i>，但我能" +
                   "<b>听到</b><i>Merope</i>的声音。\n<i>Merope</i>，多么想再<b>听到</b>你的声音。");
            }
        }
    }

    /// <summary>
    /// Only a blind hero comments on the first roar. A sighted first call is counted but silent,
    /// and since the counter has then passed 1, a later blind call stays silent too.
    /// </summary>
    public void Roar()
    {
        _roar += 1;
        if (_roar == 1)
        {
            if (MyGameManager.Instance.IsBlind)
            {
                _stepBlank = 0;
                EventCenter.Broadcast<string>(EGameEvent.ShowMonologue, "这是<i>Cerberus</i>的声音？我得"
                    + "<b>净化</b>它，\n<i>Merope</i><b>看不见</b>这东西，会被它吞噬殆尽。");

            }
        }
    }

    /// <summary>
    /// On the first call, a line appears only for a sighted hero, the reverse of Roar. Later calls
    /// are silent in either mode.
    /// </summary>
    public void Hole()
    {
        _hole += 1;
        if (_hole == 1)
        {
            if (!MyGameManager.Instance.IsBlind)
            {
                _stepBlank = 0;
                EventCenter.Broadcast<string>(EGameEvent.ShowMonologue, "得找<color=#A096B4>东西</color>堵上这"
                    + "<color=#A096B4>深渊</color>，不能让<i>Orion</i>掉进去。\n我不要<b>忘记</b>你。");

            }
        }

    }

    /// <summary>
    /// Sighted-only line on the first call, following the same pattern as Hole.
    /// </summary>
    public void MonsterMark()
    {
        _monsterMark += 1;
        if (_monsterMark == 1)
        {
            if (!MyGameManager.Instance.IsBlind)
            {
                _stepBlank = 0;
                EventCenter.Broadcast<string>(EGameEvent.ShowMonologue, "这是<i>Cerberus</i>的尸体？看来"
                    + "<i>Orion</i>已经来过了这里。");
            }
        }
    }

    /// <summary>
    /// The first call shows a line in both modes, with wording chosen by IsBlind.
    /// </summary>
    public void EatByMonster()
    {
        _eatByMonster += 1;
        if (_eatByMonster == 1)
        {
            if (!MyGameManager.Instance.IsBlind)
            {
                _stepBlank = 0;
                EventCenter.Broadcast<string>(EGameEvent.ShowMonologue, "<i>Orion</i>，如果这是无法抗拒的"
                    + "<b>命运</b>，请不要<b>忘记</b>我。");
            }
            else
            {
                _stepBlank = 0;
                EventCenter.Broadcast<string>(EGameEvent.ShowMonologue, "<i>Merope</i>，我想为了你继续活下去，"
                    + "请不要<b>忘记</b>我。");
            }
        }

    }

    /// <summary>
    /// Blind-only line on the first call, following the same pattern as Roar.
    /// </summary>
    public void FixedHole()
    {
        _fixedHole += 1;
        if (_fixedHole == 1)
        {
            if (MyGameManager.Instance.IsBlind)
            {
                _stepBlank = 0;
                EventCenter.Broadcast<string>(EGameEvent.ShowMonologue, "我感受到你的<b>痕迹</b>了，<i>Merope</i>。"
                    + "\n我已经没有其他想要追求的东西了，因为没有什么比你更<b>重要</b>。");
            }

        }

    }
    /// <summary>
    /// Keeps a separate first-time counter for each fire level, so each of the two sighted-only
    /// hints can appear once. Example: a call at level 1, then TryUpgradeFire, then another call
    /// shows both hints.
    /// </summary>
    public void Fire()
    {
        if (_fireLevel <= 1)
        {
            _fire1 += 1;
            if (_fire1 == 1)
            {
                if (!MyGameManager.Instance.IsBlind)
                {
                    _stepBlank = 0;
                    EventCenter.Broadcast<string>(EGameEvent.ShowMonologue, "或许我应该找些"
                        + "<color=#A096B4>木头</color>先把<color=#FF8232><b>篝火</b></color>生旺些？"
                        + "\n这样<i>Orion</i>就能更快找到这了。");

                }
            }
        }
        else
        {
            _fire2 += 1;
            if (_fire2 == 1)
            {
                if (!MyGameManager.Instance.IsBlind)
                {
                    _stepBlank = 0;
                    EventCenter.Broadcast<string>(EGameEvent.ShowMonologue, "<color=#FF8232><b>篝火</b></color>"
                        + "需要持续添加<color=#A096B4>木头</color>才能烧的更旺。"
                        + "\n得抓紧了，<i>Orion</i>还在等着我。");

                }
            }
        }
    }

    /// <summary>
    /// The first call shows a line in both modes; only the wording differs by IsBlind.
    /// </summary>
    public void FootStep()
    {
        _footStep += 1;
        if (_footStep == 1)
        {
            if (!MyGameManager.Instance.IsBlind)
            {
                _stepBlank = 0;
                EventCenter.Broadcast<string>(EGameEvent.ShowMonologue, "我<b>看到</b>你的"
                   + "<color=#A096B4>脚印</color>了，<i>Orion</i>。\n" +
                   "快，循着我的脚步，一起前往<color=#FF8232><b>篝火</b></color>。");
            }
            else
            {
                _stepBlank = 0;
                EventCenter.Broadcast<string>(EGameEvent.ShowMonologue, "我<b>听到</b>你的"
                  + "<color=#A096B4>脚步</color>了，<i>Merope</i>。\n" +
                  "快，带着我去往<color=#32FFFF><b>篝火</b></color>，让我们在那里迎接新的"
                  + "<b>太阳</b>。");
            }
        }
    }

    /// <summary>
    /// The first call shows a line in both modes. The two variants differ only in whether a face or
    /// a voice is recalled.
    /// </summary>
    public void FallInWater()
    {
        _fallInWater += 1;
        if (_fallInWater == 1)
        {
            if (!MyGameManager.Instance.IsBlind)
            {
                _stepBlank = 0;
                EventCenter.Broadcast<string>(EGameEvent.ShowMonologue, "<i>Orion</i>，在这冰冷的"
                   + "<color=#A096B4>深渊</color>里，\n" +
                   "我的脑海里浮现着你的<b>面容</b>，\n" +
                   "请不要<b>忘记</b>我。");
            }
            else
            {
                _stepBlank = 0;
                EventCenter.Broadcast<string>(EGameEvent.ShowMonologue, "<i>Merope</i>，在这冰冷的"
                  + "<color=#A096B4>深渊</color>里，\n" +
                  "我的脑海里浮现着你的<b>声音</b>，\n" +
                  "请不要<b>忘记</b>我。");
            }
        }
    }

    /// <summary>
    /// The first call shows a line in both modes; later approaches are silent.
    /// </summary>
    public void NearWater()
    {
        _nearWater += 1;
        if (_nearWater == 1)
        {
            if (!MyGameManager.Instance.IsBlind)
            {
                _stepBlank = 0;
                EventCenter.Broadcast<string>(EGameEvent.ShowMonologue, "这冰冷的"
                   + "<color=#A096B4>深渊</color>无法阻挡我寻找<i>Orion</i>的步伐，小心翼翼，从边缘通过。");
            }
            else
            {
                _stepBlank = 0;
                EventCenter.Broadcast<string>(EGameEvent.ShowMonologue, "我似乎听到了来自深渊的<b>水声</b>，小心翼翼，从边缘通过。");
            }
        }
    }

    /// <summary>
    /// Blind-only line on the first call; a sighted first call uses up the trigger.
    /// </summary>
    public void AroundFire()
    {
        _aroundFire += 1;
        if (_aroundFire == 1)
        {
            if (MyGameManager.Instance.IsBlind)
            {
                _stepBlank = 0;
                EventCenter.Broadcast<string>(EGameEvent.ShowMonologue, "我听到"
                   + "<color=#32FFFF><b>篝火</b></color>燃烧的声音了。" +
                   "\n<i>Merope</i>，真希望我现在的样子不那么难<b>看</b>。");
            }
        }
    }
}
