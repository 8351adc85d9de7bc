using System;
using UnityEngine;

public class TechCenterSubMenu : SubMenuBase
{
	public class CardSlotContents
	{
	}
}
