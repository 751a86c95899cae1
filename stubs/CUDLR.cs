// Stand-in for CUDLR's CommandAttribute (the remote console's command marker).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

namespace CUDLR
{
    public class CommandAttribute : System.Attribute
    {
    }

}
