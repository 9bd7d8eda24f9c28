/// <summary>
/// Holds the SDK version constant and delegate types. InitializeSDK here is a delegate type, not a
/// callable method.
/// </summary>
public abstract class PangleBase
{
   ///<summary>
   ///Pangle SDK版本号
   ///</summary>
   public const string PangleSdkVersion = "3.7.0.0";
 
   ///<summary>
   ///初始化SDK，统一在游戏启动后调用
   ///<param name="callback">回调函数</param>
   ///</summary>
   public delegate void InitializeSDK(PangleInitializeCallBack callback);
 
   ///<summary>
   ///SDK初始化回调
   ///<param name="success">true:成功，false:失败</param>
   ///<param name="message">初始化失败原因</param>
   ///</summary>
   public delegate void PangleInitializeCallBack(bool success, string message);
}
