/*
 * Defines two row types: TaskList, whose four properties raise change notifications for binding,
 * and ColorEditList, which pairs a team name with a color and raises none.
 */
using DevExpress.Mvvm;
namespace WelleNo.GaltaTec.Lib.Views
{
    public class TaskList:BindableBase
    {
		private int _oid;
        private string teamName;
        private int taskCount;
        private int taskAllCount;

        public int oid
		{
			get => _oid;
			// SetProperty stores the value and notifies only when it differs from the old one; the
			// callback then raises a second notification for the same name, and every property
			// here follows this pattern.
			set => SetProperty(ref _oid, value, nameof(oid),()=>RaisePropertiesChanged("oid"));
        }
        public string TeamName
        {
            get => teamName;
            set => SetProperty(ref teamName, value, nameof(TeamName), () => RaisePropertiesChanged("TeamName"));
        }
        public int TaskCount
        {
            get => taskCount;
            set => SetProperty(ref taskCount, value, nameof(TaskCount), () => RaisePropertiesChanged("TaskCount"));
        }
        public int TaskAllCount
        {
            get => taskAllCount;
            set => SetProperty(ref taskAllCount, value, nameof(TaskAllCount), () => RaisePropertiesChanged("TaskAllCount"));
        }
        public TaskList(int oid, string TeamName,int TaskCount,int TaskAllCount)
        {
            this.oid = oid;
            this.TeamName = TeamName;
            this.TaskCount = TaskCount;
            this.TaskAllCount = TaskAllCount;
        }

        public TaskList()
        {
        }
    }

    public class ColorEditList
    {
        public string TeamName { get; set; }
        public System.Windows.Media.Color colorEdit { get; set; }
        public ColorEditList()
        {
        }
    }
}
