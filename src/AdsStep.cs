/*
 * Steps of a rewarded ad, passed to ad callbacks; no step is named yet.
 */
public enum AdsStep
{
}
