using System;
using UnityEngine;

public class DailyTasksSubMenu : SubMenuBase
{
}
