using System;
using Quaterex.ProjectM.SDK;
using LitJson;

namespace Quaterex.ProjectM.SDK
{
    /// <summary>
    /// Platform SDK adapter. The game calls through this so one build can switch SDKs.
    /// </summary>
    public interface ISDKProvider
    {
        string GetDeviceId();
        /// <summary>
        /// 一些特定的sdk需要在此处完成特定的操作，比如cloud。
        /// </summary>
        void SpecialiCloudProcess();
        void StartInit();
        void StartSDKLogin();
        
        /**
        * 创建游戏角色
        * roledId 角色ID
        * roleName 角色名
        * roleLevel 角色等级
        * serverId 角色所在服的服务器ID
        * serverName 角色所在服的服务器名称
        */
        void CreateGameRole(string roledId, string roleName, string roleLevel, int serverId, string serverName);

        void SwitchAccount();

        void LogOut();

        /** 
        * 游戏请求支付的回调
        * rechargeId:  充值档位        需要将充值档位上报平台
        * gameCurrency: 对应的游戏币    需要根据后台数据库充值配置获得 在此接口调用 将游戏币传入到服务器端的订单系统
        * needPayRMB:   对应的人民币    通过充值档位读取数据库获得 
        * gameOrderId : 游戏订单Id     将客户端的订单号传入到服务器端 这样可以在后台的订单回调中看到唯一的订单号
        */
        void StartSDKRecharge(int rechargeId, int gameCurrency, int needPayRMB, String gameOrderId);



        void EnterGameForum();
        void ShowSDKToolbar(bool show);

        void AntiAddictionQuery();

        void RealNameRegister();
        void ExitGame();
        void ShowUserCenter();

        void ShareToSocialNetwork();
        string GetChannelName();

        /// <summary>
        /// Called regularly so the provider can pump callbacks on the main thread.
        /// </summary>
        void OnTick();
    }
}
