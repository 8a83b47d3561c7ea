/*
 * Holds the settings of one has-many link as plain get/set pairs over internal fields, with no
 * checks. It stores a property name, a Type, a filter, an order-by string, the child-side
 * foreign-key column and a Casecade value. It is marked Serializable, so these field values travel
 * with it.
 */
using System;

namespace NDO
{
    [Serializable]
    public class HasMany
    {
        /// <summary>
        /// 属性名称,(可选) 如果所依赖的表与类同名,则此选项可省略
        /// </summary>
        internal string propetityName;

        internal Type type;

        /// <summary>
        /// 过滤条件
        /// </summary>
        internal string filter;

        /// <summary>
        /// 表示所依赖表所在对象中的外键字段，也就是说是子表的外键
        /// </summary>
        internal string column;
        /// <summary>
        /// Casecade starts as CasecadeEnum.None until it is set.
        /// </summary>
        internal CasecadeEnum casecade = CasecadeEnum.None;

        public string PropertyName
        {
            get { return propetityName; }
            set { propetityName = value; }
        }

        public Type Type
        {
            get { return type; }
            set { type = value; }
        }

        public string OrderBy
        {
            get { return orderBy; }
            set { orderBy = value; }
        }

        internal string orderBy;

        public string Filter
        {
            get { return filter; }
            set { filter = value; }
        }

        public CasecadeEnum Casecade
        {
            get { return casecade; }
            set { casecade = value; }
        }

        /// <summary>
        /// 表示所依赖表所在对象中的外键字段，也就是说是子表的外键
        /// </summary>
        public string Column
        {
            get { return column; }
            set { column = value;}
        }
    }
}
