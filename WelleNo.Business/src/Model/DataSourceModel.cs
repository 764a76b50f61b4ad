/*
 * Wraps a SysDatasource record for data binding and lets a bare record be used wherever this model
 * is expected.
 */
using DevExpress.Mvvm;
using PWMIS.DataMap.Entity;
using WelleNo.DbModels;

namespace WelleNo.Business.Model
{
    public class DataSourceModel : BindableBase
    {
        private SysDatasource _datasourceInfo;
        public SysDatasource DatasourceInfo
        {
            get
            {
                // Created on first read, so DatasourceInfo never returns null, even after null was
                // assigned.
                if (_datasourceInfo == null)
                    _datasourceInfo = new SysDatasource();
                return _datasourceInfo;
            }
            set
            {
                SetProperty(ref _datasourceInfo, value, nameof(DatasourceInfo), () => RaisePropertiesChanged(nameof(DatasourceInfo)));
            }

        }

        /// <summary>
        /// A null record still gives a usable wrapper, because the getter then supplies an empty
        /// one.
        /// </summary>
        public static implicit operator DataSourceModel(SysDatasource info)
        {
            return new DataSourceModel
            {
                DatasourceInfo = info
            };
        }
    }
}
