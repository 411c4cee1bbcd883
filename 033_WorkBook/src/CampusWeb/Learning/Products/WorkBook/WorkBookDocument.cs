namespace Campus.Learning.WorkBook
{
    public class WorkBookDocument
    {
        public string Caption { get; set; }
        public string FileName { get; set; }
    }
}
