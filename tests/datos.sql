-- Test data for tests/ConexionTests.cs, loaded by `bash ahora.sh test`: procedures (PostgreSQL functions) and rows.
CREATE OR REPLACE FUNCTION prueba_suma(a integer, b text) RETURNS integer AS $$ BEGIN RETURN a + length(b); END $$ LANGUAGE plpgsql;
CREATE OR REPLACE FUNCTION prueba_cero() RETURNS integer AS $$ BEGIN RETURN 0; END $$ LANGUAGE plpgsql;
CREATE OR REPLACE FUNCTION prueba_uno() RETURNS integer AS $$ BEGIN RETURN 1; END $$ LANGUAGE plpgsql;
CREATE OR REPLACE FUNCTION prueba_aviso(texto text) RETURNS integer AS $$ BEGIN RAISE NOTICE '%', texto; RETURN 0; END $$ LANGUAGE plpgsql;
CREATE OR REPLACE FUNCTION prueba_imprime() RETURNS integer AS $$ BEGIN RAISE NOTICE 'Impreso'; RETURN 1; END $$ LANGUAGE plpgsql;
CREATE OR REPLACE FUNCTION prueba_error() RETURNS integer AS $$ BEGIN RAISE EXCEPTION 'Documento bloqueado'; END $$ LANGUAGE plpgsql;
DROP TABLE IF EXISTS prueba_documentos;
CREATE TABLE prueba_documentos (id int, nombre varchar(50), importe float, impreso boolean);
INSERT INTO prueba_documentos VALUES (1, 'Factura', 10.5, true), (2, NULL, NULL, false);
DELETE FROM Lornevan_Configuracion WHERE Parametro LIKE 'Prueba%';
INSERT INTO Lornevan_Configuracion VALUES (-1, 'PruebaGeneral', 'general'), (-1, 'PruebaSucursal', 'general'), (7, 'PruebaSucursal', 'sucursal 7');
