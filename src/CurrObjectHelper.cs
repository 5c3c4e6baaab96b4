/*
 * Builds two Windows batch scripts by filling string.Format templates held in constants, then
 * writes them into a caller-given folder. One script is a general IIS helper. It picks appcmd.exe
 * or adsutil.vbs and creates an application pool, site, virtual directory or application,
 * depending on its first argument. The other is a driver script. It tidies and creates the
 * deployment folders and rebuilds directory links into two site folders. It then calls the helper
 * twice, once per site, and restarts the ASP.NET state service and IIS. The driver finds the
 * helper by the literal name 01_IISCommand.bat in its own folder, so both files belong in the same
 * folder. The name and port constants are default values for the driver's arguments.
 */
using System.IO;
using System.Text;

namespace SuperMap.RealEstate.ToolKits.Configuration.IISCommandConfig
{
    /// <summary>
    /// 这是一个辅助类
    /// </summary>
    internal class CurrObjectHelper
    {
        #region 域

        /// <summary>
        /// 应用服务名称
        /// </summary>
        internal const string AppServiceName = "[7080]示例数字房产_数据服务";
        /// <summary>
        /// 应用服务路径
        /// </summary>
        internal const string AppServicePath = "RealEstate.AppService";
        /// <summary>
        /// 端口
        /// </summary>
        internal const string AppServicePort = "7080";
        /// <summary>
        /// 应用程序池名称
        /// </summary>
        internal const string AppServicePool = "DefaultPool_AppService";
        /// <summary>
        /// .NET FrameWork 的版本
        /// </summary>
        internal const string AppServiceVersion = "v4.0.30319";

        /// <summary>
        /// 应用系统名称
        /// </summary>
        internal const string AppWebSiteName = "[8080]示例数字房产_应用系统";
        /// <summary>
        /// 应用系统路径
        /// </summary>
        internal const string AppWebSitePath = "RealEstate.AppWebSite";
        /// <summary>
        /// 端口
        /// </summary>
        internal const string AppWebSitePort = "8080";
        /// <summary>
        /// 应用程序池名称
        /// </summary>
        internal const string AppWebSitePool = "DefaultPool_AppWebSite";
        /// <summary>
        /// .NET FrameWork 的版本
        /// </summary>
        internal const string AppWebSiteVersion = "v4.0.30319";

        /// <summary>
        /// 【用户版】批处理文件名称
        /// </summary>
        internal const string UserCommandFileName = "00_创建发布站点.bat";

        /// <summary>
        /// 【系统版】批处理文件名称
        /// </summary>
        internal const string SystemCommandFileName = "01_IISCommand.bat";

        #region 内容

        /// <summary>
        /// 【用户版】批处理文件
        /// 1.   清理空文件夹
        /// 2.   创建必要的文件夹
        /// 3.   重建文件夹符号链接
        /// 4.   创建应用程序池和网站
        /// 5.   重启服务
        /// </summary>
        internal const string UserCommandContent = @"
@echo off
cd /d ""%~dp0""
set CommandType=%1%
echo -------------------------------------------------
::如果你不想显示创建时的提示，请在call的最后加上 >nul 即可。
echo 检查并清理空文件夹...
for /f ""tokens=*"" %%a in ('dir /b /ad /s %cd%\RealEstate.AppService^|sort /r') do rd ""%%a"" /q 2>nul
for /f ""tokens=*"" %%a in ('dir /b /ad /s %cd%\RealEstate.AppWebSite^|sort /r') do rd ""%%a"" /q 2>nul
echo 检查并创建必要的文件夹......
if not exist RealEstate.AppData         md RealEstate.AppData
if not exist RealEstate.AppService      md RealEstate.AppService
if not exist RealEstate.AppWebSite      md RealEstate.AppWebSite
if not exist RealEstate.Configuration   md RealEstate.Configuration
if not exist RealEstate.Plugins         md RealEstate.Plugins
if not exist RealEstate.PrintReport     md RealEstate.PrintReport 
if not exist RealEstate.SoftWare        md RealEstate.SoftWare
if not exist RealEstate.Temporary       md RealEstate.Temporary

echo 删除存在的文件夹符号链接......
if exist RealEstate.AppWebSite\Configuration rd RealEstate.AppWebSite\Configuration /s /q
if exist RealEstate.AppWebSite\Temporary rd RealEstate.AppWebSite\Temporary /s /q
if exist RealEstate.AppWebSite\SoftWare rd RealEstate.AppWebSite\SoftWare /s /q
if exist RealEstate.AppWebSite\Plugins rd RealEstate.AppWebSite\Plugins /s /q
if exist RealEstate.AppWebSite\PrintReport rd RealEstate.AppWebSite\PrintReport /s /q
if exist RealEstate.AppService\Configuration rd RealEstate.AppService\Configuration /s /q
if exist RealEstate.AppService\Temporary rd RealEstate.AppService\Temporary /s /q

if /i not ""%CommandType%"" == """" goto Event_Continue1
echo -------------------------------------------------
for /L %%a in (
5,-1,1
) do (
echo %%a 秒钟后继续执行...
ping localhost -n 2 >nul
)
echo -------------------------------------------------
:Event_Continue1

echo 创建文件夹符号链接......
{11} RealEstate.AppWebSite\Configuration RealEstate.Configuration >nul
{11} RealEstate.AppWebSite\Temporary RealEstate.Temporary >nul
{11} RealEstate.AppWebSite\SoftWare RealEstate.SoftWare >nul
{11} RealEstate.AppWebSite\Plugins RealEstate.Plugins >nul
{11} RealEstate.AppWebSite\PrintReport RealEstate.PrintReport >nul
{11} RealEstate.AppService\Configuration RealEstate.Configuration >nul
{11} RealEstate.AppService\Temporary RealEstate.Temporary >nul

set Event_Command_Name=""""
if exist 01_IISCommand.bat set Event_Command_Name=%cd%\01_IISCommand.bat
if /i %Event_Command_Name% == """" goto Event_Command_Error
:Event_CreateService
echo -------------------------------------------------
echo 创建网站—{1}
echo -------------------------------------------------
call ""%Event_Command_Name%"" /apppool {4} {5}
call ""%Event_Command_Name%"" /site {1} {2} %cd%\{3} {4} {5}
:Event_CreateAppSite
echo -------------------------------------------------
echo 创建网站—{6}
echo -------------------------------------------------
call ""%Event_Command_Name%"" /apppool {9} {10} 
call ""%Event_Command_Name%"" /site {6} {7} %cd%\{8} {9} {10}  
echo -------------------------------------------------
if /i not ""%CommandType%"" == """" goto Event_Continue2
echo 如果您不需要重启IIS服务，请直接关闭窗口。
echo 如果您不需要重启IIS服务，请直接关闭窗口。
echo 如果您不需要重启IIS服务，请直接关闭窗口。
echo 如果您不需要重启IIS服务，请直接关闭窗口。
echo 如果您不需要重启IIS服务，请直接关闭窗口。
echo -------------------------------------------------
for /L %%a in (
9,-1,1
) do (
echo %%a 秒钟后重启服务...
ping localhost -n 2 >nul
)
echo -------------------------------------------------
:Event_Continue2


echo 重启 ASP.NET状态服务......
net stop aspnet_state>nul
net start aspnet_state>nul
echo 重启 Internet 服务......
iisreset /stop>nul
iisreset /start>nul
echo -------------------------------------------------
echo 完成
goto Event_Command_Pause

::========================命令脚本错误========================
:Event_Command_Error
echo -------------------------------------------------
echo   批处理脚本 01_IISCommand.bat 不存在。
echo -------------------------------------------------
start mshta vbscript:msgbox(""批处理脚本 01_IISCommand.bat 不存在。"",0,""示例软件"")(window.close)
::========================按键结束============================
:Event_Command_Pause

if /i not ""%CommandType%"" == """" goto Event_Continue3
echo -------------------------------------------------
for /L %%a in (
3,-1,1
) do (
echo %%a 秒钟后关闭...
ping localhost -n 2 >nul
)

::========================结束退出============================
:Event_Command_Exit
@echo on
:Event_Continue3
";

        /// <summary>
        /// 【系统版】批处理文件中的 Silverlight 设置
        /// </summary>
        internal const string SystemCommandContentSilverlight = @"Cscript.exe /nologo /b %IIS_Command_Name%  set w3svc/%TargetBindings%/root/Mimemap "".xaml,application/xaml+xml"" "".xap,application/x-silverlight-app""";

        /// <summary>
        /// 【系统版】批处理文件
        /// </summary>
        internal const string SystemCommandContent = @"
::注意如下的参数设置，用于屏蔽删除不存在对象时的错误提示。
::Cscript.exe /nologo /b %IIS_Command_Name% 
::%IIS_Command_Name% ......................>nul

::==========【【判断Internet Information Services Manager的创建命令模式】】==========
set IIS_Command_Version=""""
if exist %systemdrive%\inetpub\AdminScripts\adsutil.vbs set IIS_Command_Version=""adsutil""
if exist %systemdrive%\Windows\System32\inetsrv\appcmd.exe set IIS_Command_Version=""appcmd""
if /i %IIS_Command_Version% == """" goto IIS_Command_Version_Error
if /i %IIS_Command_Version% == ""adsutil"" set IIS_Command_Name=%systemdrive%\inetpub\AdminScripts\adsutil.vbs
if /i %IIS_Command_Version% == ""appcmd"" set IIS_Command_Name=%systemdrive%\Windows\System32\inetsrv\appcmd.exe

::==========【【根据第一个参数判断执行的命令】】==========
set IIS_Command_Type=%1%
if /i ""%IIS_Command_Type%"" == ""/apppool"" goto IIS_Command_AppPool
if /i ""%IIS_Command_Type%"" == ""/site"" goto IIS_Command_Site
if /i ""%IIS_Command_Type%"" == ""/vdir"" goto IIS_Command_VDir
if /i ""%IIS_Command_Type%"" == ""/app"" goto IIS_Command_App
::显示错误命令帮助信息
goto IIS_Command_Help

::==========【【创建应用程序池】】==========
:IIS_Command_AppPool
set TargetApppool=%2%
set TargetVersion=%3%
::====判断是否为【Appcmd版】====
if /i %IIS_Command_Version%==""appcmd"" goto IIS_Command_AppPool_Appcmd
::====创建应用程序池【Adsutil版】====
Cscript.exe /nologo /b /h:CScript
Cscript.exe /nologo /b %IIS_Command_Name% delete w3svc/apppools/%TargetApppool%
Cscript.exe /nologo %IIS_Command_Name% create w3svc/apppools/%TargetApppool% iisapplicationpool
Cscript.exe /nologo /b /h:WScript
goto IIS_Command_Exit
::====创建应用程序池【Appcmd版】====
:IIS_Command_AppPool_Appcmd
%IIS_Command_Name% delete apppool ""%TargetApppool%"">nul
if /i %TargetVersion% == """" set TargetVersion=""v4.0.30319""
%IIS_Command_Name% add apppool /name:""%TargetApppool%"" /managedRuntimeVersion:%TargetVersion:~0,4% /managedPipelineMode:Integrated
goto IIS_Command_Exit

::==========【【创建网站】】==========
:IIS_Command_Site
set TargetName=%2%
set TargetBindings=%3%
set TargetPhysicalPath=%4%
set TargetApppool=%5%
set TargetVersion=%6%
::====判断是否为【Appcmd版】==============
if /i %IIS_Command_Version%==""appcmd"" goto IIS_Command_Site_Appcmd
::====创建网站【Adsutil版】===============
set Microsfot_DoNet_FameWork=""""
if exist %SystemRoot%\Microsoft.NET\Framework\%TargetVersion%\aspnet_regiis.exe set Microsfot_DoNet_FameWork=%SystemRoot%\Microsoft.NET\Framework\%TargetVersion%\aspnet_regiis.exe
if exist %SystemRoot%\Microsoft.NET\Framework64\%TargetVersion%\aspnet_regiis.exe set Microsfot_DoNet_FameWork=%SystemRoot%\Microsoft.NET\Framework64\%TargetVersion%\aspnet_regiis.exe
if /i %Microsfot_DoNet_FameWork%=="""" goto Microsfot_DoNet_FameWork_Error
Cscript.exe /nologo /b /h:CScript
Cscript.exe /nologo /b %IIS_Command_Name% stop_server w3svc/%TargetBindings%
Cscript.exe /nologo /b %IIS_Command_Name% delete w3svc/%TargetBindings%
Cscript.exe /nologo %IIS_Command_Name% create_vserv w3svc/%TargetBindings%
Cscript.exe /nologo %IIS_Command_Name% create_vdir w3svc/%TargetBindings%/root
Cscript.exe /nologo /b %IIS_Command_Name% appcreateinproc w3svc/%TargetBindings%/root/
Cscript.exe /nologo /b %IIS_Command_Name% set w3svc/%TargetBindings%/servercomment ""%TargetName%""
Cscript.exe /nologo /b %IIS_Command_Name% set w3svc/%TargetBindings%/serverbindings "":%TargetBindings%:""
Cscript.exe /nologo /b %IIS_Command_Name% set w3svc/%TargetBindings%/root/path %TargetPhysicalPath%
Cscript.exe /nologo /b %IIS_Command_Name% set w3svc/%TargetBindings%/root/accessscript true 
Cscript.exe /nologo /b %IIS_Command_Name% set w3svc/%TargetBindings%/root/appfriendlyName DefaultApplication
Cscript.exe /nologo /b %IIS_Command_Name% set w3svc/%TargetBindings%/root/AppPoolId %TargetApppool%
Cscript.exe /nologo /b %IIS_Command_Name% set w3svc/%TargetBindings%/root/defaultdoc default.aspx
Cscript.exe /nologo /b %IIS_Command_Name% set w3svc/%TargetBindings%/root/AuthFlags 5
{0}
Cscript.exe /nologo /b %IIS_Command_Name% start_server w3svc/%TargetBindings%
Cscript.exe /nologo /b /h:WScript
%Microsfot_DoNet_FameWork% /s w3svc/%TargetBindings% 
goto IIS_Command_Exit
:IIS_Command_Site_Appcmd
::====创建网站【Appcmd版】================ 
%IIS_Command_Name% delete site ""%TargetName%"">nul
%IIS_Command_Name% add site /name:""%TargetName%"" /id:%TargetBindings% /physicalPath:%TargetPhysicalPath% /bindings:""http://*:%TargetBindings%""
%IIS_Command_Name% set site %TargetName% /[path='/'].applicationPool:%TargetApppool%>nul
goto IIS_Command_Exit

::==========【【创建虚拟目录】】==========
:IIS_Command_VDir
set TargetName=%2%
set TargetBindings=%3%
set TargetPath=%4%
set TargetPhysicalPath=%5%
::====判断是否为【Appcmd版】==============
if /i %IIS_Command_Version%==""appcmd"" goto IIS_Command_VDir_Appcmd
::====创建虚拟目录【Adsutil版】===========
Cscript.exe /nologo /b /h:CScript
Cscript.exe /nologo /b %IIS_Command_Name% delete w3svc/%TargetBindings%/root/%TargetPath%
Cscript.exe /nologo %IIS_Command_Name% create_vdir w3svc/%TargetBindings%/root/%TargetPath% 
Cscript.exe /nologo /b %IIS_Command_Name% set w3svc/%TargetBindings%/root/%TargetPath%/path %TargetPhysicalPath%
Cscript.exe /nologo /b /h:WScript
goto IIS_Command_Exit
::====创建虚拟目录【Appcmd版】============
:IIS_Command_VDir_Appcmd
%IIS_Command_Name% delete vdir /vdir.name:%TargetName%/%TargetPath%>nul
%IIS_Command_Name% add vdir /app.name:%TargetName%/ /path:/%TargetPath% /physicalPath:%TargetPhysicalPath%

goto IIS_Command_Exit

::==========【【创建应用程序】】==========
:IIS_Command_App
set TargetName=%2%
set TargetBindings=%3%
set TargetPath=%4%
set TargetPhysicalPath=%5%
::====判断是否为【Appcmd版】==============
if /i %IIS_Command_Version%==""appcmd"" goto IIS_Command_App_Appcmd
::====创建应用程序【Adsutil版】===========
Cscript.exe /nologo /b /h:CScript
Cscript.exe /nologo /b %IIS_Command_Name% delete w3svc/%TargetBindings%/root/%TargetPath% 
Cscript.exe /nologo %IIS_Command_Name% create_vdir w3svc/%TargetBindings%/root/%TargetPath% 
Cscript.exe /nologo %IIS_Command_Name% set w3svc/%TargetBindings%/root/%TargetPath%/path %TargetPhysicalPath%
Cscript.exe /nologo %IIS_Command_Name% appcreateinproc w3svc/%TargetBindings%/root/%TargetPath% 
Cscript.exe /nologo /b /h:WScript
goto IIS_Command_Exit
::====创建应用程序【Appcmd版】============
:IIS_Command_App_Appcmd
%IIS_Command_Name% delete app /app.name:%TargetName%/%TargetPath%>nul
%IIS_Command_Name% add app /site.name:""%TargetName%"" /path:/%TargetPath% /physicalPath:%TargetPhysicalPath%
goto IIS_Command_Exit

::==========【【帮助说明】】==========
:IIS_Command_Help
echo off 
if /i ""%IIS_Command_Type%"" == """" cls
echo -------------------------------------------------
echo IISCommand.bat 命令说明
echo /apppool 创建运行池
echo 	参数 AppPoolName	应用程序池名称	(必要)
echo 	参数 .NetVersion    	.net版本	(必要) 兼容 appcmd.exe
echo /site 创建网站
echo 	参数 SiteName		网站名称	(必要)
echo 	参数 SiteBindings	网站端口	(必要)
echo 	参数 SitePath		物理路径	(必要)
echo 	参数 AppPoolName	应用程序池名称 	(必要)
echo 	参数 .NetVersion	.net版本	(必要) 兼容 adsutil.vbs 
echo /vdir 创建虚拟目录
echo 	参数 SiteName		网站名称	(必要) 兼容 appcmd.exe
echo 	参数 Bindings 		网站端口	(必要) 兼容 adsutil.vbs 
echo 	参数 vDirName 		虚拟目录名称	(必要)
echo 	参数 PhysicalPath	物理路径	(必要)
echo /app 创建应用程序
echo 	参数 SiteName		网站名称	(必要) 兼容 appcmd.exe
echo 	参数 Bindings 		网站端口	(必要) 兼容 adsutil.vbs 
echo 	参数 vDirName 		应用程序名称	(必要)
echo 	参数 PhysicalPath	物理路径	(必要)
if /i ""%IIS_Command_Type%"" == """" echo -------------------------------------------------
goto IIS_Command_Pause

::==========【【FrameWork 版本错误】】==========
:Microsfot_DoNet_FameWork_Error
cls
echo -------------------------------------------------
echo   无法执行该脚本，脚本将终止执行。
echo   请确认您的机器上已安装 Microsfot.NET Framework 版本 %TargetVersion%
echo -------------------------------------------------
start mshta vbscript:msgbox(""请确认您的机器上已安装 Microsfot.NET Framework 版本 %TargetVersion%。"",0,""示例软件"")(window.close)
goto IIS_Command_Error

::==========【【脚本版本错误】】==========
:IIS_Command_Version_Error
cls
echo -------------------------------------------------
echo   无法执行该脚本，脚本将终止执行。
echo   请确认您的机器上已安装 Internet Information Services Manager。
echo -------------------------------------------------
start mshta vbscript:msgbox(""请确认您的机器上已安装 Internet Information Services Manager。"",0,""示例软件"")(window.close)
goto IIS_Command_Error
::==========【【暂停】】==========
:IIS_Command_Pause
pause>nul
goto IIS_Command_Exit
::==========【【暂停退出】】==========
:IIS_Command_Error
pause>nul
exit
::==========【【结束】】==========
:IIS_Command_Exit
";
        #endregion
        #endregion

        #region 方法
        /// <summary>
        /// Writes the IIS helper script. The template jumps on its first argument (/apppool, /site,
        /// /vdir or /app) and shows help for anything else. When both tools exist, appcmd.exe wins
        /// because its check runs second and overwrites the first. Each create branch first deletes
        /// an object of the same name, so running the script again replaces the pool, site or
        /// directory instead of failing. The script ends at a label without pausing, so a caller
        /// using call carries on with its next line.
        /// </summary>
        internal static void BuildSystemCommandFile(string pathName, bool withSilverlight)
        {
            // The file name is joined to pathName with no separator added, so pathName must end
            // with one. For example, "C:\Deploy\" gives "C:\Deploy\01_IISCommand.bat", while
            // "C:\Deploy" gives "C:\Deploy01_IISCommand.bat". The false argument overwrites an
            // existing file. Encoding.Default decides which code page the Chinese text in the
            // template is saved in.
            StreamWriter streamWriter = new StreamWriter(pathName + SystemCommandFileName, false, Encoding.Default);
            // The template's only placeholder, {0}, sits in the adsutil site branch just before
            // start_server. When withSilverlight is true it becomes a Mimemap command for .xaml
            // and .xap on the site's root; otherwise it is an empty line. The appcmd branch has no
            // such line, so the flag only changes adsutil behaviour. The placeholder is the only
            // brace pair in the template; a literal brace added there would have to be doubled for
            // string.Format.
            streamWriter.Write(string.Format(SystemCommandContent, withSilverlight ? SystemCommandContentSilverlight : ""));
            // Closing flushes the buffered text; without it the file on disk may be empty or cut
            // short.
            streamWriter.Close();
        }

        /// <summary>
        /// Writes the driver script. Run with any first argument, it skips its countdown pauses;
        /// run with none, it waits before linking, before restarting services and before exiting.
        /// Before relinking it deletes the Configuration, Temporary, SoftWare, Plugins and
        /// PrintReport entries inside RealEstate.AppWebSite, and the Configuration and Temporary
        /// entries inside RealEstate.AppService. It then links them to the shared top-level
        /// folders, so both sites see the same configuration and temporary data. Argument values
        /// are put into the script unquoted, so a value containing a space would split into several
        /// batch arguments.
        /// </summary>
        internal static void BuildUserCommandFile(string pathName, string appServiceName, string appServicePort, string appServicePath, string appServicePool, string appServiceVersion, string appWebSiteName, string appWebSitePort, string appWebSitePath, string appWebSitePool, string appWebSiteVersion, bool isJunction)
        {
            // Same joining rule as the helper: pathName needs a trailing separator. The driver
            // changes to its own folder and checks for 01_IISCommand.bat there. If the helper is
            // missing, it shows an error box instead of creating sites.
            StreamWriter streamWriter = new StreamWriter(pathName + UserCommandFileName, false, Encoding.Default);
            // Placeholder mapping: {1} to {5} are the service name, port, path, pool and version,
            // and {6} to {10} the same for the web site. {11} is the link command. {0} receives
            // SystemCommandFileName, but the template never contains {0}. The helper uses the port
            // as both IIS site ID and binding, so each site needs a distinct numeric port. The
            // path is prefixed with %cd%\, so "RealEstate.AppService" becomes a subfolder of the
            // script's folder. In appcmd mode the version is cut to its first four characters,
            // turning "v4.0.30319" into "v4.0". Adsutil mode looks for aspnet_regiis.exe under a
            // Framework folder of that full name.
            streamWriter.Write(string.Format(UserCommandContent,
                SystemCommandFileName,
                appServiceName, appServicePort, appServicePath, appServicePool, appServiceVersion,
                appWebSiteName, appWebSitePort, appWebSitePath, appWebSitePool, appWebSiteVersion,
                isJunction ? "junction" : "mklink /j"));
            // Flushes and releases the file so the driver text is fully on disk before the caller
            // runs or moves it.
            streamWriter.Close();
        }
        #endregion
    }
}
