namespace Campus.Learning.WorkBook
{
    public class WorkBookModel
    {
        public WorkBookDocument[] Documents { get; set; }
        public string Caption { get; set; }
    }
}
