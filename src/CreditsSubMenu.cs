using System;
using UnityEngine;

public class CreditsSubMenu : SubMenuBase
{
}
