using System;
using UnityEngine;

public class EventSubMenu : SubMenuBase
{
}
