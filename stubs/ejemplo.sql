-- Example schema for efgen on the Oracle stand-in, loaded by "bash stubs/postgres.sh stubs/ejemplo.sql";
-- its settings are stubs/efgen.config.json, which leaves out paises.
create table paises (codigo char(2) constraint pk_paises primary key, nombre varchar(60) not null);

create table clientes (
    id numeric(9) constraint pk_clientes primary key,
    nif varchar(12) not null,
    nombre varchar(100) default 'sin "nombre"' not null,
    pais char(2) constraint fk_clientes_pais references paises,
    alta timestamp default now(),
    saldo numeric(12, 2),
    puntos numeric,
    foto bytea,
    notas text,
    recomendado_por numeric(9) constraint fk_clientes_recomendado references clientes
);
create unique index ux_clientes_nif on clientes (nif);

-- Its foreign key is exactly its primary key: one to one.
create table clientes_detalle (
    id_cliente numeric(9) constraint pk_clientes_detalle primary key
        constraint fk_detalle_cliente references clientes on delete cascade,
    observaciones varchar(400)
);

-- Two relations to clientes, one of them to its unique index.
create table pedidos (
    id numeric(12) constraint pk_pedidos primary key,
    id_cliente numeric(9) constraint fk_pedidos_cliente references clientes on delete set null,
    nif_cliente varchar(12) not null constraint fk_pedidos_nif references clientes (nif),
    fecha date not null
);
create index ix_pedidos_fecha on pedidos (fecha);

-- id_pedido is NUMBER(10) and pedidos.id NUMBER(12): efgen reports the difference.
create table lineas_pedido (
    id_pedido numeric(10) constraint fk_lineas_pedido references pedidos on delete cascade,
    linea numeric(4),
    articulo varchar(20) not null,
    cantidad numeric(8, 3) default 1 not null,
    constraint pk_lineas_pedido primary key (id_pedido, linea)
);
