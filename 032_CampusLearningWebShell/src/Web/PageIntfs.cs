using Campus.Learning.Web;

/// <summary>
/// Главная страница
/// </summary>
public interface IDefaultPage : IPage
{
}

/// <summary>
/// Страница выдачи дополнительных данных плеера (getblob.aspx)
/// </summary>
public interface IGetBlobPage : IPage
{
}

/// <summary>
/// Страница построения индивидуального графика
/// </summary>
public interface IScheduleBuildPage : IPage
{
}
