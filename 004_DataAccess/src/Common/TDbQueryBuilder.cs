using System.Collections.Generic;
using Campus.BaseEngine.Utils;

namespace Campus.BaseEngine.DataAccess.Common {
    /// <summary>
    /// Базовый класс реализующий функциональность по генерации запросов к БД
    /// </summary>
    public abstract class TDbQueryBuilder : IQueryBuilder {

        /// <summary>
        /// Выбранные поля
        /// </summary>
        private List<string> _Fields;
        /// <summary>
        /// Created on first read, so callers can add to the list without a null check. Later reads
        /// return the same instance.
        /// </summary>
        public List<string> Fields {
            get {
                if (_Fields == null) {
                    _Fields = new List<string>();
                }
                return _Fields;
            }
        }

        /// <summary>
        /// Same lazy creation as Fields. Never null when read.
        /// </summary>
        private List<string> _Values;
        public List<string> Values {
            get {
                if (_Values == null) {
                    _Values = new List<string>();
                }
                return _Values;
            }
        }

        /// <summary>
        /// Список полей условия
        /// </summary>
        private List<string> _ConditionFields;
        public List<string> ConditionFields {
            get {
                if (_ConditionFields == null) {
                    _ConditionFields = new List<string>();
                }
                return _ConditionFields;
            }
        }

        /// <summary>
        /// Список значений для полей условия, используется если не параметризовать - ручной переход
        /// </summary>
        private List<string> _ConditionValues;
        /// <summary>
        /// Holds literal condition values for the case where the query is not parameterised.
        /// </summary>
        public List<string> ConditionValues {
            get {
                if (_ConditionValues == null) {
                    _ConditionValues = new List<string>();
                }
                return _ConditionValues;
            }
        }

        /// <summary>
        /// Список полей, по которым осуществлять группировку
        /// </summary>
        private List<string> _GroupByFields;
        public List<string> GroupByFields {
            get {
                if (_GroupByFields == null) {
                    _GroupByFields = new List<string>();
                }
                return _GroupByFields;
            }
        }

        /// <summary>
        /// Список полей по которым необходимо упорядочить выборку
        /// </summary>
        private List<string> _OrderByFields;
        public List<string> OrderByFields {
            get {
                if (_OrderByFields == null) {
                    _OrderByFields = new List<string>();
                }
                return _OrderByFields;
            }
        }

        /// <summary>
        /// Условие выборки
        /// </summary>
        private TDbQueryCondition _Condition;
        /// <summary>
        /// Read-only from outside. No member of this class assigns it.
        /// </summary>
        public TDbQueryCondition Condition {
            get { return _Condition; }
        }

        /// <summary>
        /// Имя таблицы/представления
        /// </summary>
        private string _DBEntityName;
        /// <summary>
        /// Stored as given, with no validation. The generated query decides how the name is used.
        /// </summary>
        public string DBEntityName {
            get { return _DBEntityName; }
            set { _DBEntityName = value; }
        }

        private EQueryType _QueryType;
        /// <summary>
        /// Holds the enum's zero value until set.
        /// </summary>
        public EQueryType QueryType {
            get { return _QueryType; }
            set { _QueryType = value; }
        }

        /// <summary>
        /// Метод генерирует запрос
        /// </summary>
        /// <returns></returns>
        public abstract string GenerateQuery();

    } // class TDbQueryBuilder
}
