/*
 * AppInitilition hands all setup to GlobalConfigInstance.InitGlobalConfigInstance, which must run
 * before the shared view models are used.
 */
using System.Windows;
using QuickTransferLibV2.Configs;
 

namespace QuickTransferLibV2.Procedure
{
    public class InitProcedure
    {
        public static void AppInitilition()
        {
            GlobalConfigInstance.InitGlobalConfigInstance();
        }

        public static void AppUnInitilition()
        {
            
        }

    }
}
