using System;
using UnityEngine;

public class AchievementsSubMenu : SubMenuBase
{
}
