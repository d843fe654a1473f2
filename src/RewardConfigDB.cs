/*
 * Bundle asset whose dic of RewardConfig rows comes from "reward_unity".
 */
using UnityEngine;
using UnityEngine.Scripting;


public class RewardConfigDB : CSVScriptable<RewardConfig>
{

}
