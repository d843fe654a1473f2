/*
 * Language table row; CSV cells fill these public fields by header name.
 */
using System;

[Serializable]
public class LanguageConfig : ExternalMembers
{
    public string Normal;
    public string Locialize;
    public string Short;

    public LanguageConfig()
	{
		
	}
}
