using System.Web.UI.WebControls;

namespace Campus.Learning.UniversalPlayer
{
    /// <summary>
    /// UI side of a node. TNodeBuilder creates a new one on every call.
    /// </summary>
    public interface INodeControl
    {
        ///<summary>
        ///Контроль элемента поведения. Для отображения неотвеченного, правильного либо неправильного ответа
        ///</summary>
        INodeController nodeController { get; set; }

        ///<summary>
        ///Получить данные, введенные пользователем.
        ///</summary>
        ///<returns></returns>
        object UserAnswer { get; }

        void ShowWriteAnswer();
    }
}
