using System;
using UnityEngine;

public class AllianceSubMenu : SubMenuBase
{
}
