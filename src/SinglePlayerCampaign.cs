using System;

[Serializable]
public class SinglePlayerCampaign
{
}
