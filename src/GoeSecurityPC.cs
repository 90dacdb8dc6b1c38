using UnityEngine;
using System.Text; //ToStringで必要です。
using System.Security.Cryptography;

/*
* GoeSecurityPCクラス
* PC処理では使われない
*/
public class GoeSecurityPC : GoeSecurityBase
{

}
