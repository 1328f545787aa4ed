/*
 * Provides property-change notification for view models. NotificationObject raises PropertyChanged
 * with a property name, taken either from the calling member or from a lambda such as () => Title
 * that is read as an expression tree. ViewModel builds on it with Description, IsVisible and
 * IsEnabled. These notify only when the value actually changes, and the two flags call an
 * overridable hook first.
 */
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace miviVel.Video.Management.ViewModels
{
    /// <summary>
    /// MVVM模式中的 VIEW-MODEL 基类
    /// </summary>
    public abstract class NotificationObject : INotifyPropertyChanged
    {
        /// <summary>
        /// 属性改变事件
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 触发属性改变事件
        /// </summary>
        /// <param name="propertyName">属性名称</param>
        protected virtual void OnPropertyChanged([CallerMemberName]string propertyName = null)
        {
            // With no subscribers, nothing is raised.
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// 属性改变是触发
        /// </summary>
        /// <typeparam name="T">属性类型</typeparam>
        /// <param name="propertyExpression">属性表达式</param>
        protected void OnPropertyChanged<T>(Expression<System.Func<T>> propertyExpression)
        {
            // The lambda is never run; only its tree is inspected to get the name.
            var propertyName = GetPropertyName(propertyExpression);
            this.OnPropertyChanged(propertyName);
        }

        /// <summary>
        /// 所有的属性改变
        /// </summary>
        /// <param name="propertyExpressions">变更的属性表达式</param>
        protected void OnPropertyChanged(params Expression<System.Func<object>>[] propertyExpressions)
        {
            // Raises one event per expression, in the given order. An empty array raises nothing.
            foreach (var expression in propertyExpressions)
            {
                this.OnPropertyChanged<object>(expression);
            }
        }


        private static string GetPropertyName<T>(Expression<System.Func<T>> propertyExpression)
        {
            if (propertyExpression == null)
            {
                throw new System.ArgumentNullException("propertyExpression");
            }
            // () => Title yields a MemberExpression. A value-type property passed as object, such
            // as () => IsVisible given to the params overload, arrives wrapped in a conversion,
            // which is a UnaryExpression holding the member.
            var body = propertyExpression.Body as MemberExpression;
            if (body != null)
            {
                return body.Member.Name;
            }

            var unaryExpression = propertyExpression.Body as UnaryExpression;
            if (unaryExpression != null)
            {
                // The cast throws InvalidCastException if the converted operand is not a member
                // access.
                return ((MemberExpression)unaryExpression.Operand).Member.Name;
            }

            // Any other lambda body, such as a method call, gives an empty name, and the event is
            // still raised with it.
            return string.Empty;
        }
    }

    public abstract class ViewModel : NotificationObject
    {
        private bool _isVisible = true;
        private bool _isEnable = true;
        private string _description;
        public string Description
        {
            get { return _description; }
            set
            {
                // String != compares text, so assigning equal text raises nothing.
                if (_description != value)
                {
                    _description = value;
                    OnPropertyChanged(() => Description);
                }
            }
        }

        public bool IsVisible
        {
            get { return this._isVisible; }
            set
            {
                // The hook runs before the notification, so an override sees the new value before
                // any listener is told.
                if (_isVisible != value)
                {
                    _isVisible = value;
                    this.OnIsVisible();
                    this.OnPropertyChanged(() => this.IsVisible);
                }
            }
        }

        public bool IsEnabled
        {
            get { return _isEnable; }
            set
            {
                if (_isEnable != value)
                {
                    _isEnable = value;
                    this.OnIsEnabledChanged();
                    this.OnPropertyChanged(() => this.IsEnabled);
                }
            }
        }

        protected virtual void OnIsEnabledChanged()
        {
        }

        protected virtual void OnIsVisible()
        {
        }

        public virtual void Dispose()
        {
        }
    }
}
