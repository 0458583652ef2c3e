namespace PrivaVex
{
    /// <summary>
    /// The numbered comments give each member's underlying value, so inserting or reordering
    /// members changes the stored values and the numbers in those comments.
    /// </summary>
    public enum BuildType
    {
        //0 Билд для внутреннего тестирования программистами
        AlmerenInternalBuild, 
        
        //1 Билд без схемы br, для выпуска на наш сайт,
        WebExternalBuildWithoutBrotli, 
        
        //2 Билд с схемой br, для выпуска на внешний сайт
        WebExternalBuildWithBrotli, 
        
        //3 Для мобильной версии вконтакте
        VkMiniAppsMobileBuild, 
        
        //4 Для версии вконтакте на ПК
        VkMiniAppsWebBuild, 
        
        //5 Для версии для нативного приложения windows
        WindowsBuild,
        
        //6 Для версии для нативного приложения linux
        LinuxBuild,

        //7 Для версии для андройд приложения
        AndroidBuild,
        
        //8 Для версии ios
        IOSBuild,

        //9 Билд для платформы уроков: сессия берётся из адреса страницы
        Normal
    }
}
