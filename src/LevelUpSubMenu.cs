using System;
using UnityEngine;

public class LevelUpSubMenu : SubMenuBase
{
}
