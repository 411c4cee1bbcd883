namespace Campus.Learning.UniversalPlayer.Data
{
    /// <summary>
    /// Вопрос с выбором одного или нескольких ответов из многих
    /// </summary>
    public class TManyManyQuestion : TBaseQuestion
    {
        /// <summary>
        /// Варианты ответа в показанном учащемуся порядке, с его выбором
        /// </summary>
        public TAnswer[] Answers { get; set; }
    }
}
