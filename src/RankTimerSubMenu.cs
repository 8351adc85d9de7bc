using System;
using UnityEngine;

public class RankTimerSubMenu : SubMenuBase
{
}
