/*
 * A timed buff or debuff record. The constructor sets the remaining time equal to the maximum.
 * Progress counts it down by each frame's delta and raises the ended flag once it reaches zero or
 * below.
 */
using System.Collections.Generic;
using UnityEngine;

public class BuffDebuff {
    public enum TYPE{
        SHOOTING_SPEED_CHANGE, 
        INVULNERABLE,
        MOVESPEED_CHANGE,
        DAMAGE_BUFF,
        SHIELDED,
        MOVESPEED_CHANGE_ASSASSIN
    }
    public enum VALUE_TYPE{
        BUFF_SPEED_KEY, BUFF_DAMAGE_KEY
    }
    public string name;
    public float maxtime, time;
    public bool ended;
    public TYPE buffType;
    public Dictionary<VALUE_TYPE, object> buffValues;


    public BuffDebuff(TYPE _buffType, string _name, float _time, Dictionary<VALUE_TYPE, object> _buffValues) {
        buffType = _buffType;
        maxtime = _time;
        time = _time;
        name = _name;
        ended = false;
        buffValues = _buffValues;
    }

    /// <summary>
    /// A buff built with zero or negative time, like the -1 shield in FollowerGirl, is skipped by
    /// the first check, so this method never ends it.
    /// </summary>
    public void Progress(float dt) {
        if (time > 0) {
            time -= dt;
            if (time <= 0) {
                ended = true;
            }
        }
    }
}
