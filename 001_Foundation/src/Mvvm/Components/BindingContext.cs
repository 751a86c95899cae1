using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using CodeStage.AntiCheat.ObscuredTypes;
using Foundation;
using Mvvm;
using UnityEngine;

namespace Mvvm.Components
{
    public class BindingContext : MonoBehaviour
    {
    }

}
