/*
 * Gives fast reflective access to one field by compiling expression trees into getter and setter
 * delegates once, in the constructor. Those delegates are reused for each GetValue and SetValue
 * call. The wrapper also records whether SerializationRemapper flags the field, and forwards name
 * and type queries to the FieldInfo.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;
using BridgeInterface;

namespace WinRTBridge
{
	class FieldWrapper
	{
		internal FieldInfo field;
		internal Action<object,object> setter;
		internal Func<object,object> getter;
		internal bool needToRemap;

		internal FieldWrapper(FieldInfo field)
		{
			this.field = field;
		    needToRemap = SerializationRemapper.ShouldFieldBeRemapped(field);

		    setter = CreateSetter(field, field.DeclaringType);
		    getter = CreateGetter(field, field.DeclaringType);
		}

		static Action<object,object> CreateSetter(FieldInfo field, Type classType)
		{ 
			ParameterExpression targetExp = Expression.Parameter(typeof(object),"target");
			// TypeAs yields null for a target of the wrong type, so the field access then throws
			// NullReferenceException, not InvalidCastException. A struct target is unboxed in place.
			UnaryExpression typeThis = classType.GetTypeInfo().IsValueType ? Expression.Unbox(targetExp,classType) : Expression.TypeAs(targetExp,classType);

			ParameterExpression valueExp = Expression.Parameter(typeof(object),"value");
		 	UnaryExpression unboxValue;
			// A reference-type field uses TypeAs, so a value of the wrong type is stored as null.
			// A value-type field uses Unbox, which throws for null or a mismatched boxed type.
			if(field.FieldType.GetTypeInfo().IsClass)
			{
				unboxValue = Expression.TypeAs(valueExp,field.FieldType);		
			}
			else
			{
				unboxValue = Expression.Unbox(valueExp,field.FieldType);		
			}

			// For a value-type declaring type the assignment lands in the caller's boxed object.
			var fieldExp = Expression.Field(typeThis,field);
			return Expression.Lambda<Action<object,object>>(Expression.Assign(fieldExp,unboxValue),targetExp,valueExp).Compile();
		}

		static Func<object,object> CreateGetter(FieldInfo field, Type classType)
		{ 
			ParameterExpression targetExp = Expression.Parameter(typeof(object),"target");
			UnaryExpression typeThis = classType.GetTypeInfo().IsValueType ? Expression.Unbox(targetExp,classType) : Expression.TypeAs(targetExp,classType);	
			MemberExpression fieldExp = Expression.Field(typeThis,field);
			// Converting to object boxes a value-type field, so a struct field is returned as a
			// new boxed copy.
			UnaryExpression boxExp = Expression.Convert(fieldExp,typeof(object));
			return (Func<object,object>)Expression.Lambda(boxExp,targetExp).Compile();
		}

		/// <summary>
		/// parent must be of the declaring type, boxed if that type is a struct.
		/// </summary>
		internal object GetValue(object parent) { return getter(parent); }
		internal void SetValue(object parent, object value) { setter(parent,value); }

		internal Type FieldType { get { return field.FieldType; } }
		public string Name{ get { return field.Name; } }

		public string GetFieldTypeName()
		{
			return Serialization.GetFieldTypeName(field);
		}

		public override string ToString() { return field.ToString(); }
	}
}
