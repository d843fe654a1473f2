/*
 * Row type for a reward table: a name plus integer reward type, condition and value.
 */
using System;

using UnityEngine;

[Serializable]
public class RewardConfig : ExternalMembers
{
    public string name;
    public int reward_type;
    public int reward_condition;
    public int reward_val;
}
