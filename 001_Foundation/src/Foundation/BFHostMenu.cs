using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using CodeStage.AntiCheat.ObscuredTypes;
using Mvvm;
using UnityEngine;

namespace Foundation
{
    public class BFHostMenu : Foundation.LobbyViewBase
    {
    }

}
