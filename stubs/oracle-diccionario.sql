-- Stand-in for Oracle's data dictionary, not Oracle's: views over PostgreSQL's catalog with the
-- names and columns that efgen's queries read. As in Oracle, the owner is the schema, named as the
-- login role. Loaded by stubs/postgres.sh into the public schema.

create or replace view dual as select 'X'::text as dummy;

create or replace function sys_context(p_espacio text, p_parametro text) returns text
language sql stable as $$ select current_schema()::text $$;

create or replace view all_tab_cols as
select table_schema::text as owner, table_name::text as table_name, column_name::text as column_name,
    case data_type
        when 'numeric' then 'NUMBER' when 'character varying' then 'VARCHAR2' when 'character' then 'CHAR'
        when 'date' then 'DATE' when 'timestamp without time zone' then 'TIMESTAMP(6)'
        when 'text' then 'CLOB' when 'bytea' then 'BLOB' else upper(data_type)
    end as data_type,
    coalesce(character_maximum_length, case data_type
        when 'numeric' then 22 when 'date' then 7 when 'timestamp without time zone' then 11 else 4000 end)::int as data_length,
    numeric_precision::int as data_precision, numeric_scale::int as data_scale,
    case is_nullable when 'YES' then 'Y' else 'N' end as nullable,
    column_default::text as data_default,
    'NO'::text as hidden_column,
    ordinal_position::int as segment_column_id
from information_schema.columns;

create or replace view all_constraints as
select n.nspname::text as owner, c.conname::text as constraint_name,
    case c.contype when 'f' then 'R' else upper(c.contype::text) end as constraint_type,
    t.relname::text as table_name,
    case when c.contype = 'f' then (select i.relname::text from pg_class i where i.oid = c.conindid) end as r_constraint_name,
    case c.confdeltype when 'c' then 'CASCADE' when 'n' then 'SET NULL' else 'NO ACTION' end as delete_rule
from pg_constraint c
join pg_class t on t.oid = c.conrelid
join pg_namespace n on n.oid = t.relnamespace;

create or replace view all_cons_columns as
select n.nspname::text as owner, c.conname::text as constraint_name, t.relname::text as table_name,
    a.attname::text as column_name, k.position::int as position
from pg_constraint c
join pg_class t on t.oid = c.conrelid
join pg_namespace n on n.oid = t.relnamespace
cross join lateral unnest(c.conkey) with ordinality as k(attnum, position)
join pg_attribute a on a.attrelid = t.oid and a.attnum = k.attnum;

create or replace view all_indexes as
select n.nspname::text as owner, i.relname::text as index_name, t.relname::text as table_name,
    case when x.indisunique then 'UNIQUE' else 'NONUNIQUE' end as uniqueness
from pg_index x
join pg_class i on i.oid = x.indexrelid
join pg_class t on t.oid = x.indrelid
join pg_namespace n on n.oid = t.relnamespace;

create or replace view all_ind_columns as
select n.nspname::text as index_owner, i.relname::text as index_name, n.nspname::text as table_owner,
    t.relname::text as table_name, a.attname::text as column_name, k.position::int as column_position
from pg_index x
join pg_class i on i.oid = x.indexrelid
join pg_class t on t.oid = x.indrelid
join pg_namespace n on n.oid = t.relnamespace
cross join lateral unnest(x.indkey::int2[]) with ordinality as k(attnum, position)
join pg_attribute a on a.attrelid = t.oid and a.attnum = k.attnum;

grant select on dual, all_tab_cols, all_constraints, all_cons_columns, all_indexes, all_ind_columns to public;
